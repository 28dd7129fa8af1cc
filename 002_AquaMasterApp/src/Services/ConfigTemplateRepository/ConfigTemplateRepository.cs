/*
 * Stores configuration templates, each with an id, a name and a list of device values, as one
 * encrypted file in a persistent store. The list is cached in _templates. Every read method drops
 * the cache first and reloads from the file. Upsert and Delete change the cached list, then
 * encrypt and write the whole list back. If the last load failed, writes throw instead of saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice;
using AquaMaster.Core.Encryption;
using AquaMaster.Core.Services;

namespace AquaMaster.App.Services.ConfigTemplateRepository
{
    public class ConfigTemplate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IList<DeviceValue> TemplateValues { get; set; }
    }

    public class ConfigTemplateRepository : IConfigTemplateRepository
    {
        private readonly IPersistentStore _persistentStore;
        private readonly IFileContentEncryptor _fileEncryption;

        private const string ConfigTemplatesFileId = "configTemplates.tpl";

        private List<ConfigTemplate> _templates;
        private bool _readFailed;

        public ConfigTemplateRepository(IPersistentStore persistentStore, IFileContentEncryptor fileEncryption)
        {
            _persistentStore = persistentStore;
            _fileEncryption = fileEncryption;
        }

        /// <summary>
        /// Loads the list only once per reset. A read or decrypt failure gives an empty list, which
        /// is never written over the stored file.
        /// </summary>
        private void EnsureTemplatesLoaded()
        {
            if (_templates != null)
                return;

            try
            {
                var data = _persistentStore.ReadFromFile(ConfigTemplatesFileId);

                // A missing or empty file counts as no templates and is not a failure; only an
                // exception from reading or decrypting sets the failure flag.
                _templates = data != null && data.Length > 0
                    ? _fileEncryption.Decrypt<List<ConfigTemplate>>(data)
                    : new List<ConfigTemplate>();
                _readFailed = false;
            }
            catch
            {
                _templates = new List<ConfigTemplate>();
                _readFailed = true;
            }
        }

        private void SynchronizeTemplates()
        {
            if (_readFailed)
                throw new InvalidOperationException("The stored templates could not be read.");
            var data = _fileEncryption.Encrypt(_templates);
            _persistentStore.WriteToFile(ConfigTemplatesFileId, data);
        }

        public IEnumerable<ConfigTemplate> GetAll()
        {
            _templates = null;

            EnsureTemplatesLoaded();
            return _templates;
        }

        public ConfigTemplate Read(Guid id)
        {
            _templates = null;

            EnsureTemplatesLoaded();
            // SingleOrDefault throws if two stored templates share this id, whereas lookup by name
            // returns the first match.
            return _templates.SingleOrDefault(t => t.Id == id);
        }

        public ConfigTemplate Read(string name)
        {
            _templates = null;

            EnsureTemplatesLoaded();
            return _templates.FirstOrDefault(t => t.Name == name);
        }

        public void Upsert(ConfigTemplate template)
        {
            EnsureTemplatesLoaded();

            // Read reloads the list from the file, so the add or update below applies to that
            // fresh list. An existing template keeps its object, and only its name and values are
            // replaced.
            var existing = Read(template.Id);

            if (existing == null)
            {
                _templates.Add(template);
            }
            else
            {
                var index = _templates.IndexOf(existing);
                _templates[index].Name = template.Name;
                _templates[index].TemplateValues = template.TemplateValues;
            }

            SynchronizeTemplates();
        }

        public void Delete(Guid id)
        {
            EnsureTemplatesLoaded();

            // When no template has this id, Read returns null and Remove finds nothing, but the
            // list is still written back.
            var template = Read(id);
            _templates.Remove(template);

            SynchronizeTemplates();
        }
    }
}
