/*
 * Holds the composite function block templates as an observable collection that mirrors an
 * IStorage. The constructor loads every stored item, and Save writes the collection back. Import
 * adds a block from an external file and persists it at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.LogicController.Extensions;
using Dravevio.LogicController.Gui.Properties;
using ILogger = Dravevio.LogicController.ILogger;

namespace Dravevio.LogicController.Gui.CFB
{
    public class CompositeFunctionBlocks : ObservableCollection<IElementTemplate>
    {
        private readonly IStorage _store;
        private readonly ILogger _logger;

        public CompositeFunctionBlocks(IStorage store, ILogger logger)
        {
            _store = store;
            _logger = logger;
            Load();
        }

        public void Load()
        {
            // Each item loads inside its own try. A corrupt or too-new file only logs its message,
            // and the rest still load.
            _store.Items.Foreach(item => LogError(() => { Add(CompositeFunctionBlockPersist.Load(item.OpenRead())); }));
        }

        private void LogError(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
        }

        public void Save()
        {
            var itemsInStore = _store.Items.ToDictionary(item => item.Id);
            // Store entries whose Id no longer matches any template are deleted first. Each
            // remaining template is then rewritten, through Update if its file exists and AddNew
            // otherwise.
            itemsInStore.Keys.Except(Items.Select(template => template.Id.ToString())).Foreach(id => _store.Delete(id));

            Items.Foreach(template =>
                          CompositeFunctionBlockPersist.Save(template,
                                                             (itemsInStore.ContainsKey(template.Id.ToString())
                                                                  ? _store.Update(template.Id.ToString())
                                                                  : _store.AddNew(template.Id.ToString())).OpenWrite()));
        }

        public void Import(string source)
        {
            var template = CompositeFunctionBlockPersist.Import(source);
            if (Items.Select(_ => _.Id).Contains(template.Id))
            {
                throw new NotSupportedException(string.Format(ErrorText.CompositeFunctionBlockWithSameIdAlreadyExists, source));
            }
            // A clashing Id is refused above, but a clashing title is renamed against the titles
            // already present before saving.
            template.MetaInfo.Title = UniqueNameInventor.Invent(template.MetaInfo.Title, uint.MaxValue, Items.Select(_ => _.MetaInfo.Title));
            CompositeFunctionBlockPersist.Save(template, _store.AddNew(template.Id.ToString()).OpenWrite());
            Add(template);
        }
    }
}
