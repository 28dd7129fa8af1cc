// Stands in for MvvmCross 5 (MvvmCross.Core.ViewModels.IMvxViewModelLoader, MvxViewModelLoader): builds a view
// model from the Mvx container, calls its Init with the request's values, then Start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Autofac;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>
    /// Builds a view model through the Autofac container, calls the Init that the request's written
    /// objects fit, then Start; unlike MvvmCross, which reloads saved state between Init and Start
    /// when there is some, this stub ignores the savedState argument.
    /// </summary>
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState);
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, MvxBundle savedState)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            var viewModel = (IMvxViewModel)Create(request.ViewModelType);
            CallInit(viewModel, request.ParameterValues);
            viewModel.Start();
            return viewModel;
        }

        private static object Create(Type viewModelType)
        {
            var container = Mvx.Container;
            if (container.IsRegistered(viewModelType))
                return container.Resolve(viewModelType);
            // A type the container does not know is still built by it, so its constructor gets the services.
            return container.BeginLifetimeScope(b => b.RegisterType(viewModelType)).Resolve(viewModelType);
        }

        private static void CallInit(IMvxViewModel viewModel, MvxBundle parameters)
        {
            var inits = viewModel.GetType()
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == "Init" && !m.IsGenericMethodDefinition)
                .OrderByDescending(m => m.GetParameters().Length)
                .ToList();
            if (inits.Count == 0)
                return;

            var objects = parameters?.Objects ?? (IReadOnlyList<object>)new object[0];
            if (objects.Count == 0)
            {
                var bare = inits.LastOrDefault(m => m.GetParameters().All(p => p.IsOptional));
                if (bare != null)
                    Invoke(bare, viewModel, bare.GetParameters().Select(p => p.DefaultValue).ToArray());
                return;
            }

            // One complex parameter: the written object itself.
            foreach (var init in inits.Where(m => m.GetParameters().Length == 1))
            {
                var type = init.GetParameters()[0].ParameterType;
                var whole = objects.FirstOrDefault(o => type.IsInstanceOfType(o) && !IsSimple(type));
                if (whole != null)
                {
                    Invoke(init, viewModel, new[] { whole });
                    return;
                }
            }

            // Otherwise the written objects' properties, matched to Init's parameters by name.
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var o in objects)
                foreach (var property in o.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                        values[property.Name] = property.GetValue(o);

            foreach (var init in inits)
            {
                var ps = init.GetParameters();
                if (!ps.All(p => values.ContainsKey(p.Name) || p.IsOptional))
                    continue;
                var args = ps.Select(p => values.TryGetValue(p.Name, out var v) ? Convert(v, p.ParameterType) : p.DefaultValue).ToArray();
                Invoke(init, viewModel, args);
                return;
            }
            throw new InvalidOperationException($"{viewModel.GetType().Name}: no Init takes the parameters {string.Join(", ", values.Keys)}");
        }

        /// <summary>
        /// An exception thrown by Init surfaces here as itself with its stack kept, whereas
        /// MvvmCross wraps failures in the view model's lifecycle in an MvxException.
        /// </summary>
        private static void Invoke(MethodInfo init, object viewModel, object[] args)
        {
            try
            {
                init.Invoke(viewModel, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(object);
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var target = Nullable.GetUnderlyingType(type) ?? type;
            var text = System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (target == typeof(Guid))
                return Guid.Parse(text);
            if (target.IsEnum)
                return Enum.Parse(target, text, true);
            if (target == typeof(string))
                return text;
            return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
    }
}
