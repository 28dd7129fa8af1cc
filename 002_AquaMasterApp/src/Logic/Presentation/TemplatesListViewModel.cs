/*
 * Shows the saved configuration templates as id-and-name DTOs, rebuilt from the repository each
 * time the view appears. Selecting an item opens TemplateDetailsViewModel for its id right away.
 * HasAnyTemplates is re-raised on every collection change so an empty-list display can follow adds
 * and removes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AquaMaster.App.Logic.Parts;
using AquaMaster.App.Services.ConfigTemplateRepository;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Infrastructure;
using Xamarin.Forms;

namespace AquaMaster.App.Logic.Presentation
{
    public class TemplatesListViewModel : AmViewModel
    {
        private readonly IConfigTemplateRepository _templateRepository;
        private ConfigTemplateDto _selectedTemplate;

        public TemplatesListViewModel(HeaderPartViewModel hpvm, IConfigTemplateRepository templateRepository)
        {
            _templateRepository = templateRepository;
            Hpvm = hpvm;
            Hpvm.Title = "Label.TemplatesList".Translate();
            Hpvm.TitleImage = "ic_templates2.png";
            TemplatesList = new ObservableCollection<ConfigTemplateDto>();
            TemplatesList.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) =>
            {
                // to update list empty only after add/remove elements
                RaisePropertyChanged(() => HasAnyTemplates);
            };
            EditTemplateCommand = new Command(EditTemplateAction);
        }

        public HeaderPartViewModel Hpvm { get; set; }

        public ObservableCollection<ConfigTemplateDto> TemplatesList { get; }

        public ConfigTemplateDto SelectedTemplate
        {
            get => _selectedTemplate;
            // Assigning null only clears the field. Any non-null value navigates at once, and no
            // change notification is raised from here.
            set
            {
                _selectedTemplate = value;
                if (SelectedTemplate != null)
                {
                    EditTemplateAction();
                }
            }
        }

        public bool HasAnyTemplates => TemplatesList.Any();

        public ICommand EditTemplateCommand { get; set; }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            RefreshTemplatesList();
        }

        private void EditTemplateAction()
        {
            // The anonymous property name templateId becomes the argument of
            // TemplateDetailsViewModel.Init.
            ShowViewModel<TemplateDetailsViewModel>(new { templateId = SelectedTemplate.Id });
        }

        /// <summary>
        /// Clear raises one Reset change and each Add raises another, so HasAnyTemplates is
        /// re-evaluated after each step. With an empty repository it ends up false.
        /// </summary>
        private void RefreshTemplatesList()
        {
            TemplatesList.Clear();
            foreach (var template in _templateRepository.GetAll().Select(tr => new ConfigTemplateDto {Id = tr.Id, TemplateName = tr.Name}).ToList())
            {
                TemplatesList.Add(template);
            }
        }
    }
}
