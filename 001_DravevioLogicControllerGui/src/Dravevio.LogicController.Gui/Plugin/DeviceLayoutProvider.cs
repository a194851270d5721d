/*
 * Stores and restores the editor layout of a device as a gzip-compressed entry in the device's
 * binary data, and delegates file import and export to LayoutFileOperation. Load decompresses the
 * entry, builds the layout with LayoutLoader, names it after the device and validates its type
 * link chains. If there is no stored data or loading fails, Load returns an empty default layout
 * instead. Save writes the compressed layout back, commits com object changes, clears the undo
 * manager's modified flag and re-evaluates datapoint type faults. Import and ImportInto run inside
 * an import load scope and set the modified flag.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Dravevio.LogicController.Circuitry;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Elements;
using Dravevio.LogicController.Gui.Persistence;
using Dravevio.LogicController.Gui.UndoRedo;
using Dravevio.LogicController.Gui.ViewModel;

using Knx.Ets.Sdk.Project;
using LoadScope = Dravevio.LogicController.Persistence.LoadScope;

namespace Dravevio.LogicController.Gui.Plugin
{
    public class DeviceLayoutProvider : ILayoutProvider
    {
        /// <summary>
        /// Name of the device binary data entry that holds the layout; GetLayoutData and Save look
        /// it up by this exact name, so both read and write the same entry.
        /// </summary>
        private const string LayoutBinaryDataName = "Layout";
        private readonly Device _device;
        private readonly IComObjectSourceProvider _comObjectSourceProvider;
        private readonly IWebComObjectSourceProvider _webComObjectSourceProvider;
        private readonly ILogger _logger;
        private readonly IUndoManager _undoManager;
        private readonly IDatapointProvider _datapointProvider;
        private readonly ILoader _loader;
        private readonly Gui.CFB.CompositeFunctionBlocks _cfbs;
        private readonly Elements.IDatatypeQueryProvider _datatypeQueryProvider;

        public DeviceLayoutProvider(Device device, IComObjectSourceProvider comObjectSourceProvider, IWebComObjectSourceProvider webComObjectSourceProvider, ILogger logger, IUndoManager undoManager, IDatapointProvider datapointProvider, ILoader loader, Gui.CFB.CompositeFunctionBlocks cfbs, Elements.IDatatypeQueryProvider datatypeQueryProvider)
        {
            _device = device; 
            _comObjectSourceProvider = comObjectSourceProvider;
            _webComObjectSourceProvider = webComObjectSourceProvider;
            _logger = logger;
            _undoManager = undoManager;
            _datapointProvider = datapointProvider;
            _loader = loader;
            _cfbs = cfbs;
            _datatypeQueryProvider = datatypeQueryProvider;
        }

        /// <summary>
        /// Returns a seekable, decompressing view of the stored layout, or null when the entry is
        /// missing or holds no data; Load disposes it through a using block.
        /// </summary>
        public static Stream GetLayoutData(Device device)
        {
            var binaryData = device.BinaryDatas.FirstOrDefault(data => data.Name == LayoutBinaryDataName);
            if (binaryData != null && binaryData.Data != null)
            {
                return new GZipStream(new MemoryStream(binaryData.Data), CompressionMode.Decompress).AsSeekable();
            }

            return null;
        }

        public Layout Load()
        {
            // A null stream is allowed in a using block; disposal is then skipped and control
            // falls through to the default layout below.
            using (var stream = GetLayoutData(_device))
            {
                if (stream != null)
                {
                    try
                    {
                        var loader = new LayoutLoader(_comObjectSourceProvider, _webComObjectSourceProvider, _datapointProvider, _cfbs);

                        var layout = loader.Load(stream);
                        layout.Description = _device.ToString();
                        layout.Name = _device.ToString();

                        // The reset happens only on the successful path; the fallback layout below
                        // does not reset the provider.
                        _datatypeQueryProvider.Reset();

                        // now that the layout was (partially) loaded 
                        // perform a validation of the type link chains
                        var validator = new FollowLinkChainSubtypeValidator(layout);
                        validator.ValidateChain();

                        return layout;
                    }
                    catch (Exception exception)
                    {
                        _logger.Error("Load layout of device '{0}' failed. {1}", _device, exception);
                    }
                }
            }

            // create a new empty layout - default device 'ABA/S'
            var context = new Context(_comObjectSourceProvider, _webComObjectSourceProvider, _datapointProvider);
            return new Layout("ABA/S", context);
        }

        public void Save(Layout layout)
        {
            // Reuses the existing Layout entry or creates it on the first save, so later saves
            // overwrite the entry that Load reads.
            var deviceBinaryData = _device.BinaryDatas.FirstOrDefault(data => data.Name == LayoutBinaryDataName) ?? _device.BinaryDatas.Add(LayoutBinaryDataName);

            // Compression here mirrors the decompression in GetLayoutData; XmlSaver is passed as a
            // factory rather than as an instance.
            Saver.Save(layout, new GZipStream(new DeviceBinaryDataWriteStream(deviceBinaryData), CompressionMode.Compress), () => new XmlSaver());

            _comObjectSourceProvider.CommitChanges();
            // Clearing the flag only after the write marks the saved state as unmodified.
            _undoManager.IsModified = false;

            layout.Repository.GetAll<IVisualRuntimeElement>().Foreach(element => element.EvaluateDatapointTypeFault());

            _device.ParametersLoaded = false;
        }

        public Layout Import()
        {
            using (LoadScope.DoImport())
            {
                var operation = new LayoutFileOperation();
                var layout = operation.Import(_loader);
                // Imported content is not yet stored in the device, so the layout is flagged as
                // modified; only Save clears the flag.
                _undoManager.IsModified = true;
                _datatypeQueryProvider.Reset();
                return layout;
            }
        }

        public void Export(Layout layout)
        {
            var operation = new LayoutFileOperation();
            operation.Export(layout);
        }

        /// <summary>
        /// Fills the given layout in place and returns that same instance.
        /// </summary>
        public Layout ImportInto(Layout layout)
        {
            using (LoadScope.DoImport())
            {
                var operation = new LayoutFileOperation();
                operation.ImportInto(_loader, layout);
                _undoManager.IsModified = true;
                _datatypeQueryProvider.Reset();
                return layout;
            }
        }
    }
}
