/*
 * Shows one configuration template for editing, loaded by Init from the id passed in navigation,
 * with save, remove and cancel commands. Each action ends by closing this view model: save upserts
 * CurrentTemplate, remove deletes it by Id, and cancel closes without writing.
 */
using System;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.Services.ConfigTemplateRepository;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class TemplateDetailsViewModel : AmViewModel
    {
        private readonly IConfigTemplateRepository _templateRepository;

        public TemplateDetailsViewModel(HeaderPartViewModel hpvm, IConfigTemplateRepository templateRepository)
        {
            _templateRepository = templateRepository;

            Hpvm = hpvm;
            Hpvm.Title = "Label.TemplateDetails".Translate();
            Hpvm.TitleImage = "ic_templates2.png";

            // Save and remove read CurrentTemplate, so they depend on Init having loaded it first.
            SaveTemplateCommand = new Command(SaveTemplateAction);
            RemoveTemplateCommand = new Command(RemoveTemplateAction);
            CancelEditCommand = new Command(BackAction);
        }

        public HeaderPartViewModel Hpvm { get; set; }
        public ConfigTemplate CurrentTemplate { get; set; }

        public ICommand SaveTemplateCommand { get; set; }
        public ICommand RemoveTemplateCommand { get; set; }
        public ICommand CancelEditCommand { get; set; }

        private void SaveTemplateAction()
        {
            _templateRepository.Upsert(CurrentTemplate);
            BackAction();
        }

        private void RemoveTemplateAction()
        {
            _templateRepository.Delete(CurrentTemplate.Id);
            BackAction();
        }

        private void BackAction()
        {
            Close(this);
        }

        /// <summary>
        /// MvvmCross matches navigation parameters by name, so this parameter must be called
        /// templateId, the same as the anonymous property TemplatesListViewModel sends.
        /// </summary>
        public void Init(Guid templateId)
        {
            CurrentTemplate = _templateRepository.Read(templateId);
        }
    }
}
