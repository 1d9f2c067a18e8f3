using System;
using System.Collections.Generic;
using GalleVan.Common.Domain.Contracts.Acquisition.DeviceData;

namespace GalleVan.Common.Domain.Acquisition.Samples
{
    /// <summary>
    /// Sample helpers.
    /// </summary>
    public static class SampleUtil
    {
        /// <summary>
        /// Moves a sample to another batch: its header, the header content's batch item, its data and each device data.
        /// </summary>
        /// <param name="sampleHeader">The sample header.</param>
        /// <param name="sampleData">The mass spectrometer data.</param>
        /// <param name="deviceSampleDatas">The device data with their devices.</param>
        /// <param name="batchName">The new batch name.</param>
        public static void UpdateBatchName(ISampleDataHeader sampleHeader, ISampleData sampleData,
            List<Tuple<ISampleData, IDeviceDataInformation>> deviceSampleDatas, string batchName)
        {
            if (sampleHeader != null)
            {
                sampleHeader.BatchName = batchName;
                if (sampleHeader.Content?.BatchItem != null)
                {
                    sampleHeader.Content.BatchItem.Name = batchName;
                }
            }

            if (sampleData != null)
            {
                sampleData.BatchName = batchName;
            }

            foreach (var deviceSampleData in deviceSampleDatas)
            {
                deviceSampleData.Item1.BatchName = batchName;
            }
        }
    }
}
