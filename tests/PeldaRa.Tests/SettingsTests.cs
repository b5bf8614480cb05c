/*
 * Checks that the configuration singleton holds known values from the configuration file. It then
 * checks that Save writes a changed preference and connection string back to disk. The file text
 * is kept and restored in a finally block so that later tests see it unchanged.
 */
using System;
using System.IO;
using OPI;
using PeldaRa.Configuration;
using Xunit;

namespace PeldaRa.Tests
{
    /// <summary>Settings read from the shipped configuration file and written back by Save.</summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsLoadFromTheShippedFileAndSaveBack()
        {
            var configuration = GescomConfiguration.Instance;
            Assert.Equal("FR-FR", configuration.Preferences.Langue);
            Assert.Equal("Other", GescomConfiguration.GetErp());
            Assert.Equal(30, configuration.DatabaseQueryTimeout);

            string original = File.ReadAllText(GESCOMConst.CONFIGURATION_FILE);
            try
            {
                configuration.Preferences.NotificationTimeLaps = 12;
                configuration.DataBaseConnexion.ConnectionString = "Server=127.0.0.1;Database=SAGE";
                configuration.Save();

                // Loads a separate copy from disk rather than reading the singleton, so the
                // assertions see only what Save wrote.
                var saved = ObjectXMLSerializer<GescomConfiguration>.Load(GESCOMConst.CONFIGURATION_FILE);
                Assert.Equal(12, saved.Preferences.NotificationTimeLaps);
                // The cast turns the connection object into its connection string.
                Assert.Equal("Server=127.0.0.1;Database=SAGE", (string)saved.DataBaseConnexion);
                // Only the date part of the in-memory value is expected back, so the time of day
                // is not kept through the round trip.
                Assert.Equal(configuration.Preferences.DateNextPurge.Value.Date, saved.Preferences.DateNextPurge);
            }
            finally
            {
                File.WriteAllText(GESCOMConst.CONFIGURATION_FILE, original);
            }
        }
    }
}
