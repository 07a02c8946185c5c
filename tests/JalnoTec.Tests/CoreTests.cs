using System;
using System.IO;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using Xunit;

namespace JalnoTec.Tests
{
    public class CoreTests
    {
        public CoreTests()
        {
            AppConfiguration.OfflineMode.DbFolder = Path.Combine(Path.GetTempPath(), "jalnotec-tests-" + Guid.NewGuid().ToString("N") + ".db3");
        }

        [Fact]
        public void Region_is_saved_and_read_back()
        {
            Region.SetSelectedRegion("gb");
            StateSettings.REGION_NAME = "";
            Region.GetSelectedRegion();
            Assert.Equal("gb", StateSettings.REGION_NAME);
        }
    }
}
