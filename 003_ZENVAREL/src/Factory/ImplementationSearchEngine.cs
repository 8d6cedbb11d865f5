/*
 * Uses reflection to find classes assignable to TInterface that carry TAttribute declared on the
 * class itself, because inherited attributes are not searched. Each match is returned with its
 * attribute. The folder overload loads each matching file and hands it to the assembly overload,
 * so the two constructor flags apply to both overloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZENVAREL.Factory
{
    /// <summary>
    /// Finds the classes that implement TInterface and carry TAttribute, in an assembly or in the
    /// assembly files of a folder.
    /// </summary>
    public class ImplementationSearchEngine<TInterface, TAttribute> where TAttribute : Attribute
    {
        private readonly bool m_bPublicOnly;
        private readonly bool m_bIncludeAbstract;

        public ImplementationSearchEngine(bool bPublicOnly, bool bIncludeAbstract)
        {
            m_bPublicOnly = bPublicOnly;
            m_bIncludeAbstract = bIncludeAbstract;
        }

        public IEnumerable<Implementation<TInterface, TAttribute>> Search(Assembly a)
        {
            // GetExportedTypes gives only publicly visible types, and GetTypes gives all of them.
            // ToList runs the query here rather than when the caller enumerates.
            return (m_bPublicOnly ? a.GetExportedTypes() : a.GetTypes())
                .Where(t => t.IsClass && (m_bIncludeAbstract || !t.IsAbstract) && typeof(TInterface).IsAssignableFrom(t))
                .Select(t => new { Type = t, Attribute = t.GetCustomAttribute<TAttribute>(false) })
                .Where(x => x.Attribute != null)
                .Select(x => new Implementation<TInterface, TAttribute>(x.Type, x.Attribute))
                .ToList();
        }

        /// <summary>
        /// Files that are not .NET assemblies are skipped.
        /// </summary>
        public List<Implementation<TInterface, TAttribute>> Search(string strBasePath, string strExtension, SearchOption Option)
        {
            var Found = new List<Implementation<TInterface, TAttribute>>();
            // The leading dot is trimmed, so "dll" and ".dll" both give the pattern "*.dll".
            foreach (var strFile in Directory.GetFiles(strBasePath, "*." + strExtension.TrimStart('.'), Option))
            {
                Assembly a;
                try
                {
                    a = Assembly.LoadFrom(strFile);
                }
                catch (BadImageFormatException)
                {
                    // Only files that are not .NET assemblies are skipped; any other load error
                    // leaves the method.
                    continue;
                }
                // Results are appended in file order, and a type found in several files is added
                // once for each file.
                Found.AddRange(Search(a));
            }
            return Found;
        }
    }
}
