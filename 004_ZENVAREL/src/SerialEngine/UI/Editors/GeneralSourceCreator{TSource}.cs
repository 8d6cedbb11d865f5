/*
 * Creates a source of one fixed type through the source manager, then lets an optional callback
 * adjust it before returning it. The one-argument constructor leaves the callback null, and the ?.
 * call then skips it.
 */
using ZENVAREL.SerialEngine.UI.Properties;
using System;

namespace ZENVAREL.SerialEngine.UI.Editors
{
    public class GeneralSourceCreator<TSource> : SourceCreator
        where TSource : SerialSource
    {
        private readonly Action<TSource> m_fnCustomize;

        public GeneralSourceCreator(string strLabel)
            : base(strLabel)
        { }

        public GeneralSourceCreator(string strLabel, Action<TSource> fnCustomize)
            : base(strLabel)
        {
            this.m_fnCustomize = fnCustomize;
        }

        public override SerialSource Create(SerialSourceManager ssm, System.ComponentModel.ISite Site)
        {
            var source = ssm.CreateSource<TSource>();
            m_fnCustomize?.Invoke(source);
            return source;
        }
    }
}
