/*
 * Defines storage for config templates: list all of them, read one by Guid or by name, insert or
 * update, and delete by Guid.
 */
using System;
using System.Collections.Generic;

namespace AquaMaster.App.Services.ConfigTemplateRepository
{
    public interface IConfigTemplateRepository
    {
        IEnumerable<ConfigTemplate> GetAll();
        ConfigTemplate Read(Guid id);
        ConfigTemplate Read(string name);
        void Upsert(ConfigTemplate template);
        void Delete(Guid id);
    }
}
