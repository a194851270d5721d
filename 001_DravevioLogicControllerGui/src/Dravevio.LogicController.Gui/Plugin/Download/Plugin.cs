/*
 * Implements the device download for the logic engine on top of the ETS single-pass download base
 * class. For a full download, GetPreDownloadProcedure first builds a short procedure that reads
 * the engine version property. Its result reaches CreateImage as preProcedureImages, and
 * PreConditionChecks checks it against the minimum engine version. CreateImage then takes the
 * standard procedure from the base class and builds a binary image from the layout stored on the
 * device. It validates that image against size and element limits and replaces the segment
 * allocation and memory write controls of the Nikki object with ones sized to the image. Load
 * options are remapped before use, and an option value of zero produces no procedure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Download;
using Dravevio.LogicController.Gui.Extensions;
using Dravevio.LogicController.Gui.Properties;
using Dravevio.LogicController.Persistence;
using Dravevio.LogicController.Persistence.Xml;
using Dravevio.LogicController.ValueConverter;

using Knx.Ets.Common.Types;
using Knx.Ets.Common.Types.Enumerations;
using Knx.Ets.Sdk.LoadControls;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.PlugIn;
using Knx.Ets.Sdk.Product;
using Knx.Ets.Sdk.Project;

namespace Dravevio.LogicController.Gui.Plugin.Download
{
    public class Download : SinglePassDownloadPluginBase
    {
        // Workaround to get correct version info
        // see http://help.eibmarktplatz.de/mediawiki1/index.php/TKNX:ETS_Plugin:_Workaround_EntryAssembly
        private static bool? _runningInEts4;

        private static bool RunningInEts4
        {
            get
            {
                if (!_runningInEts4.HasValue)
                {
                    var productVersionAttribute = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true)
                        .Cast<AssemblyFileVersionAttribute>()
                        .FirstOrDefault();

                    if (productVersionAttribute != null)
                    {
                        var version = Version.Parse(productVersionAttribute.Version);
                        _runningInEts4 = version.Major == 4;
                    }
                    else
                    {
                        _runningInEts4 = false;
                    }
                }

                return _runningInEts4.Value;
            }
        }

        private readonly KnxValueConverterFactory _converterFactory = new KnxValueConverterFactory();

        /// <summary>
        /// Decoders from raw property bytes, keyed by the result type requested from
        /// GetPropertyReadResult. A ushort is read big-endian from the first two bytes, so {0x02,
        /// 0x03} gives 0x0203 = 515; bool tests only the first byte; byte[] is returned as it is.
        /// Any other type has no entry, and the indexer throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, Func<byte[], object>> _knxTypeMapping = new Dictionary<Type, Func<byte[], object>>
        {
            {typeof (ushort), bytes => (ushort) ((bytes[0] << 8) | bytes[1])},
            {typeof (byte[]), bytes => bytes},
            {typeof (bool), bytes => bytes[0] != 0},             
        };

        public Download(Device device, object context)
            : base(device, context)
        {
        }

        public Download(ApplicationProgram applicationProgram, object context)
            : base(applicationProgram, context)
        {
        }

        /// <summary>
        ///     Description property LoadDeviceOptions
        ///     Basic case (no download)
        ///     Bit 0: Individual address (only programming mode)
        ///     Bit 1: Full download
        ///     Bit 2: Parameter changes
        ///     Bit 3: Parallel group address changes (programming mode only)
        ///     Bit 7-4: reserved
        ///     Bit 8-11: Return code
        ///     Bit 15-12: reserved
        ///     Bit 16: Application program
        ///     Bit 17: Memory data (CodeSegment)
        ///     Bit 18: Group Address Table
        ///     Bit 19: Manufacturer
        ///     Bit 20: Text Editor
        ///     Bit 23-21: reserved
        ///     Bit 24: parameter table
        ///     Bit 25: Configuration table
        ///     Bit 27-26: reserved
        ///     Bit 28: Project specific data
        ///     Bit 30-29: reserved
        ///     Bit 31: Online behavior
        /// </summary>
        public bool IsUnknownLoadProcedure(LoadDeviceOptions loadOptions)
        {
            // Frage KNX-Stack, ob das Programm im Gerät zum Programm passt.
            // Ist das der Fall, sind in loadOptions alle angefragten Bits auf 0 gesetzt
            return loadOptions == 0;
        }

        /// <summary>
        /// For a full download, returns a procedure that connects, reads the engine version and
        /// disconnects; the value that is read comes back to CreateImage as preProcedureImages.
        /// Returns null for zero options or when the mapped options lack FullDownload.
        /// </summary>
        public override DownloadProcedure GetPreDownloadProcedure(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType)
        {
            if (!IsUnknownLoadProcedure(loadOptions))
            {
                LogDownloadStart(loadOptions, deviceAccessType);
                // The FullDownload test below runs on the remapped value, not on the options that
                // were passed in.
                MapLoadOptions(ref loadOptions);

                if (loadOptions.HasFlag(LoadDeviceOptions.FullDownload))
                {
                    var predownloadProcedure = new DownloadProcedure(ApplicationProgram);
                    predownloadProcedure.LoadControls.Add(new Connect());
                    predownloadProcedure.LoadControls.Add(new Disconnect());

                    // The version we want to read is a PID_PROG_VERSION property of the engine device object
                    AddPropertyRead(predownloadProcedure, EngineDeviceObject.PropertyEngineVersion, 1);

                    return predownloadProcedure;
                }
            }

            return null;
        }

        /// <summary>
        /// Any option value with Connection, LoadAllProperties or FullDownload set is replaced as a
        /// whole by LoadAllWithPropertyValue; other values pass through unchanged, and the caller's
        /// variable sees the result through ref.
        /// </summary>
        private void MapLoadOptions(ref LoadDeviceOptions loadOptions)
        {
            // partial download
            if (IsPartialDownload(loadOptions))
            {
                loadOptions = LoadDeviceOptions.LoadAllWithPropertyValue;
            }
        }

        private void LogDownloadStart(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType)
        {
            if (Logger.IsInfoEnabled)
            {
                var fileVersionAttribute = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyVersionAttribute), true)
                    .Cast<AssemblyVersionAttribute>()
                    .FirstOrDefault();
                Logger.InfoFormat("Started download ({0})", fileVersionAttribute != null ? fileVersionAttribute.Version : "<n/a>");
                Logger.InfoFormat("...Options: {0}", loadOptions);
                Logger.InfoFormat("...AccessType: {0}", deviceAccessType);
            }
        }

        /// <summary>
        /// Returns null for zero options; otherwise it takes the base class's standard procedure
        /// and, only for a full download with a device, adds the layout image. Failed checks throw
        /// DownloadException before any procedure is returned.
        /// </summary>
        public override DownloadProcedure CreateImage(LoadDeviceOptions loadOptions, DeviceAccessType deviceAccessType, ImageSegments preProcedureImages)
        {
            if (IsUnknownLoadProcedure(loadOptions))
            {
                return null;
            }

            // loadOptions is remapped in place here, so the FullDownload check below sees the
            // mapped value.
            DownloadProcedure downloadProcedure = GetStandardImage(deviceAccessType, ref loadOptions);

            // performe custom image manipulription
            if (Device != null && loadOptions.HasFlag(LoadDeviceOptions.FullDownload))
            {
                // performe download checks
                PreConditionChecks(preProcedureImages);

                // The layout is read back from the device's stored layout data and serialized with
                // a little-endian writer.
                var downloadImageCreator = new DownloadImageCreator(LoadFromBlob(), (stream) => new LittleEndianBinaryWriter(stream, true));
                var image = downloadImageCreator.CreateImage();

                // validate the image before transfer
                ValidateImage(image);

                // log some information
                LogDownloadInformation(image);

                // Add additional segment mem and write mem for ldat
                int index = downloadProcedure.LoadControls.IndexOf(Find<RelSegment>(downloadProcedure.LoadControls, control => control.LsmIndex == (int) LsmIndexes.Nikki));
                downloadProcedure.LoadControls.RemoveAt(index);
                InsertProcedure(downloadProcedure, index, new RelSegment((byte) LsmIndexes.Nikki, (uint) image.ImageSize, (byte) 1, (byte) 0));

                index = downloadProcedure.LoadControls.IndexOf(Find<WriteRelMem>(downloadProcedure.LoadControls, control => control.ObjectIndex == (int) LsmIndexes.Nikki));
                downloadProcedure.LoadControls.RemoveAt(index);
                InsertProcedure(downloadProcedure, index, new WriteRelMem((byte) LsmIndexes.Nikki, 0, (uint) image.ImageSize, true));

                // Add image
                AddSegmentAt(downloadProcedure, new Knx.Ets.Sdk.Network.ResourceLocation
                {
                    AddressSpace = ResourceAddressSpace.SegmentMemory,
                    InterfaceObjectRef = (byte) LsmIndexes.Nikki,
                    Occurrence = 0,
                    PropertyId = PropertyDefinition<byte[]>.ID,
                    StartAddressOrOffset = 0
                }, image.DownloadImage);
            }

            return downloadProcedure;
        }

        /// <summary>
        /// Called only after ValidateImage has passed, so the logged size is within the limit.
        /// </summary>
        private void LogDownloadInformation(DownloadImageCreator.Image image)
        {
            // log the downloadinformation
            Logger.InfoFormat("...Layout-Image size: {0}", ToKbString((uint) image.ImageSize));
            Logger.InfoFormat("...UsePersistedData: {0}", GetUsePersistedData().As<bool>() ? "On" : "Off");
            Logger.InfoFormat("...Engine CycleTime: {0} ms", GetCycleTime().As<uint>());
            Logger.InfoFormat("...In operation: {0}", Engine.EngineRuntime.InOperationValue);
            Logger.InfoFormat("...In operation time: {0} ms", Engine.EngineRuntime.InOperationTime);
            Logger.InfoFormat("...Wait time fro sedning telegrams: {0} ms", Engine.EngineRuntime.WaitTimeForSending);
            Logger.InfoFormat("...Minimum time between telegrams: {0} ms", Engine.EngineRuntime.MinimumTimeBetweenTelegrams);
        }

        private DownloadProcedure GetStandardImage(DeviceAccessType deviceAccessType, ref LoadDeviceOptions loadOptions)
        {
            MapLoadOptions(ref loadOptions);
            return CreateStandardImage(deviceAccessType, loadOptions);
        }

        /// <summary>
        /// True when any of the Connection, LoadAllProperties or FullDownload bits is set.
        /// </summary>
        private bool IsPartialDownload(LoadDeviceOptions loadOptions)
        {
            return loadOptions.HasFlag(LoadDeviceOptions.Connection)
                   || loadOptions.HasFlag(LoadDeviceOptions.LoadAllProperties)
                   || loadOptions.HasFlag(LoadDeviceOptions.FullDownload);
        }

        private static Value GetUsePersistedData()
        {
            return Value.Create(Engine.EngineRuntime.UsePersistedData);
        }

        private static Value GetCycleTime()
        {
            return Value.Create(Engine.EngineRuntime.EngineDelay);
        }

        /// <summary>
        /// Checks the size limit before the element limit; either violation throws
        /// DownloadException, and sizes appear in the message as KB strings.
        /// </summary>
        private void ValidateImage(DownloadImageCreator.Image image)
        {
            // validate available space
            if (image.ImageSize > Statics.MaxDownloadImageSize)
            {
                throw new DownloadException(typeof (DownloadText),
                                            "ErrorDownloadImageToLarge",
                                            ToKbString((uint) image.ImageSize),
                                            ToKbString(Statics.MaxDownloadImageSize));
            }

            // validate max count of elements
            if (image.ElementCount > Statics.SupportedElements)
            {
                throw new DownloadException(typeof (DownloadText),
                                            "ErrorDownloadTooManyElements",
                                            image.ElementCount,
                                            Statics.SupportedElements);
            }
        }

        /// <summary>
        /// Decodes the engine version word from the pre-download read: the high byte is major and
        /// the low byte is minor, so 0x0203 gives version 2.3. An engine older than
        /// Statics.CurrentEngineVersion aborts the download, while an equal or newer one passes.
        /// </summary>
        private void PreConditionChecks(ImageSegments preProcedureImages)
        {
            ushort engineDeviceObjectPropAsWord = GetPropertyReadResult<ushort>(preProcedureImages,
                                                                                 EngineDeviceObject.PropertyEngineVersion);
            var downloadEngineVersion = new Version(engineDeviceObjectPropAsWord >> 8, engineDeviceObjectPropAsWord & 0xFF);
            if (downloadEngineVersion < Statics.CurrentEngineVersion)
            {
                throw new DownloadException(typeof (DownloadText),
                                            "ErrorDownloadEngineVersionToLow",
                                            downloadEngineVersion,
                                            Statics.CurrentEngineVersion);
            }
        }

        /// <summary>
        /// Finds the segment by address space, object index, occurrence 0 and property id, the same
        /// fields AddPropertyRead used when reserving it, then decodes its data through
        /// _knxTypeMapping. First throws InvalidOperationException when no segment matches, for
        /// example when the pre-download read was not part of the procedure.
        /// </summary>
        private T GetPropertyReadResult<T>(ImageSegments segments, PropInfo propertyInfo)
        {
            ImageSegment segment = segments.First(
                                                  s =>
                                                  s.ResourceLocation.AddressSpace == EngineDeviceObject.AddressSpace &&
                                                  s.ResourceLocation.InterfaceObjectRef == (RunningInEts4 ? EngineDeviceObject.ObjectIndex : EngineDeviceObject.RealObjectIndex) &&
                                                  s.ResourceLocation.Occurrence == 0 &&
                                                  s.ResourceLocation.PropertyId == propertyInfo.Id);
            return (T) _knxTypeMapping[typeof (T)](segment.Data);
        }

        /// <summary>
        /// The object index chosen here must match the one GetPropertyReadResult uses for its
        /// lookup; both follow RunningInEts4.
        /// </summary>
        private void AddPropertyRead(DownloadProcedure procedure, PropInfo propertyInfo, int insertionIndex)
        {
            //DO NOT change the code below
            if (RunningInEts4)
            {
                // resources for new EIBD IDs are in on the the "ETS4-PlugIn":
                // Parameter.xls (Sheet: "Ressource"), File: TechOps/Parameter/Infoparameter_ETS3
                // i.e: EngineRunning -> @85(RID)
                AddPropertyRead(procedure, EngineDeviceObject.ObjectIndex, propertyInfo.Id, propertyInfo.Type, insertionIndex);
            }
            else
            {
                AddPropertyRead(procedure, EngineDeviceObject.RealObjectIndex, propertyInfo.Id, propertyInfo.Type, insertionIndex);
            }
        }

        /// <summary>
        /// Inserts the property read at the given position and reserves an image segment, sized to
        /// the property type's byte count, for the value that is read.
        /// </summary>
        private void AddPropertyRead(DownloadProcedure procedure, byte objectIndex, byte propertyId, PropType propType, int insertionIndex)
        {
            procedure.LoadControls.Insert(insertionIndex,
                                          new LoadImageProp(objectIndex, propertyId));

            procedure.ImageSegments.Add(new ImageSegment(new Knx.Ets.Sdk.Network.ResourceLocation
            {
                AddressSpace = EngineDeviceObject.AddressSpace,
                InterfaceObjectRef = objectIndex,
                Occurrence = 0,
                PropertyId = propertyId
            }, (uint) propType.GetByteCount(false)));
        }

        private void AddSegmentAt(DownloadProcedure procedure, Knx.Ets.Sdk.Network.ResourceLocation location, byte[] data)
        {
            procedure.ImageSegments.Add(new ImageSegment(location, data));
        }

        private void InsertProcedure(DownloadProcedure procedure, int index, LoadControl loadControl)
        {
            procedure.LoadControls.Insert(index, loadControl);
        }

        /// <summary>
        /// Loads the stored layout with a new NikkiLoader built on providers for this device, and
        /// returns only its context, which DownloadImageCreator turns into the image.
        /// </summary>
        private IContext LoadFromBlob()
        {
            var loader = new NikkiLoader(new ComObjectSourceProvider(Device), new WebComObjectSourceProvider(), new DatapointTypeProvider(Device.Root.KnxMasterData),
                                         (stream, context) => new XmlRuntimeInfoProvider(stream, null));
            var layout = loader.Load(DeviceLayoutProvider.GetLayoutData(Device));
            return layout.Context;
        }

        /// <summary>
        /// Divides by 1024 and rounds to two decimals; for example 2048 gives "2 KB" and 1000 gives
        /// 0.98 KB.
        /// </summary>
        private string ToKbString(uint size)
        {
            return string.Format("{0} KB", Math.Round(size / 1024.0, 2));
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of T are skipped; returns null when
        /// nothing matches.
        /// </summary>
        private T Find<T>(IEnumerable<LoadControl> controls, Predicate<T> predicate)
            where T : LoadControl
        {
            return (T) controls.FirstOrDefault(loadControl => loadControl.GetType() == typeof (T) && predicate((T) loadControl));
        }
    }
}
