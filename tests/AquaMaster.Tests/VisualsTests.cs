/*
 * Runs checks inside the started app through a shared phone fixture: converters taken from view
 * resources, the shell item repeater keeping its children in step with its items, the logger
 * chart's series and time axis, the loading of license texts and App resources, and every page
 * opened through the MvvmCross view dispatcher. Work on views goes through _phone.Run, and the
 * fixture's container supplies the services. Pages opened with Open or OpenLogger are removed
 * again with Close in finally blocks, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AquaMaster.App.Logic.Presentation;
using AquaMaster.App.POs;
using AquaMaster.App.Services.ConfigTemplateRepository;
using AquaMaster.App.Visuals.Controls;
using AquaMaster.App.Visuals.Helpers;
using AquaMaster.App.Visuals.Pages;
using AquaMaster.Core.Helpers;
using AquaMaster.Core.Logger;
using AquaMaster.Core.Services.Language;
using AquaMasterDevice;
using Autofac;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenters;
using Telerik.XamarinForms.Chart;
using Xamarin.Forms;
using Xunit;

namespace AquaMaster.Tests
{
    /// <summary>Converters, the repeater, the logger chart, the app's resources and its pages, in the started app.</summary>
    [Collection("InProcess")]
    public class VisualsTests
    {
        /// <summary>
        /// Shared by every test class in the "InProcess" collection, which xUnit runs one test at a
        /// time; it supplies Run, Container and Tap.
        /// </summary>
        private readonly PhoneFixture _phone;

        public VisualsTests(PhoneFixture phone)
        {
            _phone = phone;
        }

        /// <summary>Each converter as the resources of the view that binds it hold it.</summary>
        [Theory]
        [InlineData("App", "DeviceNameToShorterStringConverter", "AquaMaster4 Basin 12", "AquaMaster4 Basin 12")]
        [InlineData("App", "DeviceNameToShorterStringConverter", "AquaMaster4 Reactor Hall", "AquaMaster4 React...")]
        [InlineData("App", "PercentageToDoubleConverter", "42.5", 0.425)]
        [InlineData("App", "PercentageToDoubleConverter", "120", 1d)]
        [InlineData("App", "PercentageToDoubleConverter", "", 0d)]
        [InlineData("GeneralPartView", "DeviceIdToShorterStringConverter", "0123456789AB", "0123456789AB")]
        [InlineData("GeneralPartView", "DeviceIdToShorterStringConverter", "AQ4-0123456789AB", "...0123456789AB")]
        [InlineData("GeneralPartView", "VisibilityToOpacityConverter", true, 1d)]
        [InlineData("GeneralPartView", "VisibilityToOpacityConverter", false, 0d)]
        [InlineData("EditPinPage", "pinCodeToBoolConverter", "1234", true)]
        [InlineData("EditPinPage", "pinCodeToBoolConverter", "123", false)]
        [InlineData("AddEditInstrumentPage", "passwordTypeToBoolConverter", PasswordType.UserPassword, true)]
        [InlineData("AddEditInstrumentPage", "passwordTypeToBoolConverter", PasswordType.MasterPassword, false)]
        [InlineData("AddEditInstrumentPage", "passwordTypeToBoolConverter", PasswordType.Normal, false)]
        public void ConvertersGiveWhatTheViewsShow(string owner, string key, object value, object expected)
        {
            // For "App" the converter comes from Application.Current.Resources. Otherwise the view
            // type named by owner is created from the pages assembly, and its own Resources are
            // read; Single throws if no type or several types have that name.
            var converter = _phone.Run(() => (IValueConverter)(owner == "App" ? Application.Current.Resources
                : ((VisualElement)Activator.CreateInstance(typeof(AboutPage).Assembly.GetTypes().Single(t => t.Name == owner))).Resources)[key]);
            // Assert.Equal compares boxed values, so expected numbers must be doubles; the cases
            // expect "120" to come out as 1 and an empty string as 0.
            Assert.Equal(expected, converter.Convert(value, typeof(object), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void RepeaterChildrenFollowItsItems()
        {
            _phone.Run(() =>
            {
                var tabs = new ObservableCollection<ShellItemDefinition> { Tab("A"), Tab("B") };
                var template = new DataTemplate(typeof(Label));
                template.SetBinding(Label.TextProperty, "Header");
                var repeater = new ShellItemsRepeater { ItemTemplate = template, ItemsSource = tabs };
                // Reads each child's Text, so every child has to be a Label built from the
                // template with its Header binding.
                Func<string> shown = () => string.Join(",", repeater.Children.Select(c => ((Label)c).Text));
                Assert.Equal("A,B", shown());
                // Inserting at index 1 of A,B must put the new child between them.
                tabs.Insert(1, Tab("C"));
                Assert.Equal("A,C,B", shown());
                tabs.RemoveAt(0);
                Assert.Equal("C,B", shown());
                // Replacing index 1 of C,B swaps only that child.
                tabs[1] = Tab("D");
                Assert.Equal("C,D", shown());
                // After the source is swapped, changes to the old collection must not reach the
                // children: F is added to the old tabs, yet only E is shown.
                repeater.ItemsSource = new ObservableCollection<ShellItemDefinition> { Tab("E") };
                tabs.Add(Tab("F"));
                Assert.Equal("E", shown());
            });
        }

        [Fact]
        public void TheLoggerChartDrawsFourSeriesAndStepsItsAxisByAtLeastAMinute()
        {
            // Four quantities logged every 30 seconds: the fourth line takes the first colour again.
            var data = new LoggerData();
            // Each series gets records at 06:00:00, 06:00:30 and 06:01:00, valued 0, 1 and 2, so
            // the data spans one minute.
            for (var s = 0; s < 4; s++)
            {
                data.Series.Add(new Series(3) { Name = "Quantity " + s });
                for (var r = 0; r < 3; r++)
                    data.Series[s].Records.Add(new AquaMaster.Core.Logger.Record
                        { Time = new DateTime(2026, 1, 1, 6, 0, 0).AddSeconds(30 * r), Value = (double)r });
            }

            _phone.Run(() =>
            {
                var view = new ChartView { LoggerData = data };
                // Gives the view a 400 by 300 size before its content is inspected.
                view.Layout(new Rectangle(0, 0, 400, 300));
                // The chart is the only RadCartesianChart among the children of the Grid that is
                // the view's content.
                var chart = ((Grid)view.Content).Children.OfType<RadCartesianChart>().Single();
                Assert.Equal(4, chart.Series.Count);
                Assert.Equal(((LineSeries)chart.Series[0]).Stroke, ((LineSeries)chart.Series[3]).Stroke);
                var axis = (DateTimeContinuousAxis)chart.HorizontalAxis;
                // Although the points are 30 seconds apart, the axis must step by one minute; the
                // tuple checks unit and step together.
                Assert.Equal((TimeInterval.Minute, 1d), (axis.MajorStepUnit, axis.MajorStep));
            });
        }

        [Fact]
        public void TheAppsTextsAndResourcesLoad()
        {
            // Both pages stay open together, and their view models are read from BindingContext.
            var about = (AboutViewModel)Open(typeof(AboutViewModel)).BindingContext;
            var terms = (TermsAndConditionsViewModel)Open(typeof(TermsAndConditionsViewModel)).BindingContext;
            try
            {
                // Polls both visibility flags for up to ten seconds before the texts are read.
                WaitFor(() => about.LicenseTextVisibilty && terms.LicenseTextVisibilty);
                Assert.StartsWith("AquaMaster is", about.LicenseText);
                Assert.StartsWith("Terms of use", terms.ToCText);
                // The translator must turn the key "Label.Ok" into "OK".
                Assert.Equal("OK", _phone.Container.Resolve<ITranslator>().Translate("Label.Ok"));
            }
            finally
            {
                Close(about);
                Close(terms);
            }

            // What the selectors and code-built views take from the App resources by key.
            var resources = _phone.Run(() => Application.Current.Resources);
            foreach (var key in new[] { "ProcessValuesGroupTemplate", "ConfigViewGroupTemplate", "EditConfigViewGroupTemplate",
                         "DiagItemTemplate", "GroupItemTemplateProgressBar", "GroupItemTemplateValueOnly", "GroupItemTemplateDiagnosticInfo",
                         "GroupItemTemplateDiagnosticInfoFirst", "TextEditTemplate", "OptionPickerTemplate", "DateTimeConfigItemTemplate",
                         "SeriesRecordSelector", "ChartColorSeries1", "ChartColorSeries2", "ChartColorSeries3" })
            {
                Assert.True(resources.TryGetValue(key, out var value), key);
                // Selectors are skipped because they choose a template per item. Colours are not
                // templates, so for them only their presence is checked.
                if (value is DataTemplate template && !(value is Xamarin.Forms.DataTemplateSelector))
                    Assert.NotNull(_phone.Run(() => template.CreateContent()));
            }
        }

        /// <summary>
        /// Every top-level Page type in the pages namespace, passed to the theory as its type name.
        /// </summary>
        public static IEnumerable<object[]> Pages => typeof(AboutPage).Assembly.GetTypes()
            .Where(t => t.Namespace == typeof(AboutPage).Namespace && typeof(Page).IsAssignableFrom(t) && !t.IsNested)
            .Where(t => t != typeof(EditConfigPage)) // no view model and nothing opens it
            .Select(t => new object[] { t.Name });

        /// <summary>Each page as the presenter shows it for its view model, with every text on it translated.</summary>
        [Theory]
        [MemberData(nameof(Pages))]
        public void EveryPageOpensWithItsViewModel(string pageName)
        {
            // Derives the view model name: "TemplateDetailsPage" loses "Page" and gains
            // "ViewModel", giving TemplateDetailsViewModel in the view models namespace. The true
            // argument makes a missing type fail the test.
            var viewModelType = typeof(AboutViewModel).Assembly.GetType(
                typeof(AboutViewModel).Namespace + "." + pageName.Substring(0, pageName.Length - "Page".Length) + "ViewModel", true);
            var templateId = Guid.NewGuid();
            // The template details page needs a stored template, so "Basin" is saved under a fresh
            // id. That id is then passed as the page's parameter and checked on its view model.
            if (viewModelType == typeof(TemplateDetailsViewModel))
                _phone.Container.Resolve<IConfigTemplateRepository>().Upsert(new ConfigTemplate
                    { Id = templateId, Name = "Basin", TemplateValues = new List<AquaMaster.Core.AmDevice.DeviceValue>() });

            var page = viewModelType == typeof(LoggerViewModel) ? OpenLogger()
                : Open(viewModelType, viewModelType == typeof(TemplateDetailsViewModel) ? new { templateId } : null);
            try
            {
                Assert.Equal(pageName, page.GetType().Name);
                Assert.IsType(viewModelType, page.BindingContext);
                // A MasterDetailPage must have both parts; any other page is cast to ContentPage,
                // so a different kind of page fails on the cast.
                Assert.True(page is MasterDetailPage menu ? menu.Master != null && menu.Detail != null : ((ContentPage)page).Content != null);
                // Flags any text that is still a raw translation key, such as "Label.Ok": one of
                // the listed prefixes, a dot, then a word character.
                Assert.Empty(_phone.Run(() => Texts(page).Where(t => t != null && Regex.IsMatch(t, @"^(App|Label|Message|Placeholder|Share|Title)\.\w")).ToList()));
                if (page.BindingContext is TemplateDetailsViewModel details)
                    Assert.Equal("Basin", details.CurrentTemplate.Name);
            }
            finally
            {
                // Removes the page by its view model; for the logger page, OpenLogger has already
                // closed the side menu.
                Close(page.BindingContext);
            }
        }

        /// <summary>The logger page opens from the logger button of a process values group of a read device.</summary>
        private Page OpenLogger()
        {
            var menu = Open(typeof(SideMenuViewModel));
            try
            {
                // Taps a device so that the first shell item's process values view model reads it.
                _phone.Tap(new AquaMaster4Device());
                var values = (ProcessValuesViewModel)((SideMenuViewModel)menu.BindingContext).Svm.ShellItems[0].ViewModel;
                // The process values object appears asynchronously, so it is polled for.
                WaitFor(() => values.AquaMasterPo != null);
                return _phone.Run(() =>
                {
                    ((AquaMasterPVPO)values.AquaMasterPo).Categories.First(c => c.LoggerOption != null).LoggerCommand.Execute(null);
                    return ((NavigationPage)Application.Current.MainPage).CurrentPage;
                });
            }
            finally
            {
                // Closes only the side menu; the returned logger page is left for the caller to
                // close.
                Close(menu.BindingContext);
            }
        }

        private Page Open(Type viewModelType, object parameters = null)
        {
            return _phone.Run(() =>
            {
                // A bundle is built only when parameters are given, and the anonymous object's
                // properties are written into it.
                var bundle = parameters == null ? null : new MvxBundle();
                bundle?.Write(parameters);
                // Assumes MainPage is a NavigationPage whose current page is the one just shown.
                _phone.Container.Resolve<IMvxViewDispatcher>().ShowViewModel(new MvxViewModelRequest(viewModelType, bundle, null, MvxRequestedBy.Unknown));
                return ((NavigationPage)Application.Current.MainPage).CurrentPage;
            });
        }

        private void Close(object viewModel)
        {
            _phone.Run(() => _phone.Container.Resolve<MvxFormsPagePresenter>().RemovePage(viewModel));
        }

        private void WaitFor(Func<bool> condition)
        {
            // The condition is checked before each 100 ms sleep, so a condition that is already
            // true returns at once; the test fails after ten seconds.
            for (var start = DateTime.UtcNow; !condition(); Thread.Sleep(100))
                Assert.True(DateTime.UtcNow - start < TimeSpan.FromSeconds(10), "timed out");
        }

        private static IEnumerable<string> Texts(Element element)
        {
            // Takes the first non-null of a Label's text, a Button's text, an Entry's placeholder
            // or a Page's title; any other element gives null, which the caller filters out.
            var text = (element as Label)?.Text ?? (element as Button)?.Text ?? (element as Entry)?.Placeholder ?? (element as Page)?.Title;
            // Walks the logical tree depth first, listing each element's own text before its
            // children's.
            return new[] { text }.Concat(((IElementController)element).LogicalChildren.SelectMany(Texts));
        }

        private static ShellItemDefinition Tab(string header)
        {
            // Only Header is set, which is all the repeater test binds.
            return new ShellItemDefinition { Header = header };
        }
    }
}
