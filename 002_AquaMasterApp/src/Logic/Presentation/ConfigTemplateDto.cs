/*
 * Carries a config template's display name together with its Guid identifier.
 */
using System;

namespace AquaMaster.App.Logic.Presentation
{
    public class ConfigTemplateDto
    {
        public string TemplateName { get; set; }
        public Guid Id { get; set; }
    }
}
