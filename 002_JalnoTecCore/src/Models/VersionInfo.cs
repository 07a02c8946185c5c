/*
 * Holds a version string and the URL of its package.
 */
using System;
namespace JalnoTec.Core.Models
{
    public class VersionInfo
    {
        public string Version { get; set; }
        public string PackageUrl { get; set; }
    }
}
