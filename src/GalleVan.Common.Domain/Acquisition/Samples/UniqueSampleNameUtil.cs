using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;

namespace GalleVan.Common.Domain.Acquisition.Samples
{
    /// <summary>
    /// Names of stored samples and device data.
    /// </summary>
    public static class UniqueSampleNameUtil
    {
        /// <summary>
        /// Gives the unique name of a sample: its name.
        /// </summary>
        /// <param name="sampleDataHeaderContent">The sample header content.</param>
        public static string GenerateUniqueName(ISampleDataHeaderContent sampleDataHeaderContent)
        {
            return sampleDataHeaderContent.SampleItem.Name;
        }

        /// <summary>
        /// Gives the unique name of a sample's device data: &lt;sample name&gt;_&lt;file index&gt;.
        /// </summary>
        /// <param name="sampleDataHeaderContent">The sample header content.</param>
        /// <param name="deviceDataInformation">The device.</param>
        public static string GenerateUniqueName(ISampleDataHeaderContent sampleDataHeaderContent, IDeviceDataInformation deviceDataInformation)
        {
            return GenerateSampleName(sampleDataHeaderContent, deviceDataInformation);
        }

        /// <summary>
        /// Gives the name of a sample's device data: &lt;sample name&gt;_&lt;file index&gt;.
        /// </summary>
        /// <param name="sampleDataHeaderContent">The sample header content.</param>
        /// <param name="deviceDataInformation">The device.</param>
        public static string GenerateSampleName(ISampleDataHeaderContent sampleDataHeaderContent, IDeviceDataInformation deviceDataInformation)
        {
            return $"{sampleDataHeaderContent.SampleItem.Name}_{deviceDataInformation.FileIndex}";
        }
    }
}
