/*
 * Lets a component register its sources with a SerialSourceFactory, given other services.
 */
using ZENVAREL.SerialEngine;
using System;

namespace ZENVAREL.Install
{
    public interface ISourceInstaller
    {
        void InstallSource (SerialSourceFactory SourceFactory, IServiceProvider OtherServices);
    }
}
