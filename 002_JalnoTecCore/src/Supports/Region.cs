/*
 * Persists the chosen region in LocalDatabase under key "region" in group "setting" and mirrors it
 * into the static StateSettings.REGION_NAME. Get loads the stored value into memory, and Set
 * writes it to the database before updating memory.
 */
using System;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;

namespace JalnoTec.Core.Supports
{
    public class Region
    {
        public static void GetSelectedRegion()
        {
            LocalDatabase local = new LocalDatabase();
            LocalStore region = local.GetStoreByKeyAndGroupAsync("region", "setting").Result;

            // With nothing stored, REGION_NAME keeps its current value, which starts as "".
            if (region != null)
            {
                StateSettings.REGION_NAME = region.Value;
            }
        }

        public static void SetSelectedRegion(string regionName)
        {
            LocalDatabase local = new LocalDatabase();
            local.SaveStoreAsync(new LocalStore()
            {
                CreateDate = DateTime.UtcNow,
                Key = "region",
                Group = "setting",
                Value = regionName
            }).Wait();

            // Updated only after the save has finished.
            StateSettings.REGION_NAME = regionName;
        }
    }
}
