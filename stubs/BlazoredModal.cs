// Stand-in for Blazored.Modal (a modal dialog package, not served here). IModalService.Show<T> really opens the
// component T with its parameters over the page, inside the CascadingBlazoredModal that wraps the app, and
// BlazoredModalInstance.CloseAsync closes it.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.Modal.Services
{
    public interface IModalService
    {
        void Show<TComponent>() where TComponent : IComponent;
        void Show<TComponent>(string title, ModalOptions options) where TComponent : IComponent;
        void Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent;
    }

    internal class ModalService : IModalService
    {
        internal List<ModalEntry> Open { get; } = new();
        internal event Action Changed;

        public void Show<TComponent>() where TComponent : IComponent
            => Show<TComponent>(string.Empty, new ModalParameters(), new ModalOptions());

        public void Show<TComponent>(string title, ModalOptions options) where TComponent : IComponent
            => Show<TComponent>(title, new ModalParameters(), options);

        public void Show<TComponent>(string title, ModalParameters parameters, ModalOptions options) where TComponent : IComponent
        {
            Open.Add(new ModalEntry(typeof(TComponent), title, parameters, options));
            Changed?.Invoke();
        }

        internal void Close(ModalEntry entry)
        {
            Open.Remove(entry);
            Changed?.Invoke();
        }
    }

    internal record ModalEntry(Type Component, string Title, ModalParameters Parameters, ModalOptions Options);
}

namespace Blazored.Modal
{
    public enum ModalPosition
    {
        Bottom,
        BottomCenter,
        BottomLeft
    }

    public class ModalOptions
    {
        public ModalPosition? Position { get; set; }
        public bool? HideCloseButton { get; set; }
        public bool? HideHeader { get; set; }
        public string Class { get; set; }
        public bool? DisableBackgroundCancel { get; set; }
    }

    public class ModalParameters : Dictionary<string, object>
    {
        public new ModalParameters Add(string name, object value)
        {
            base.Add(name, value);
            return this;
        }
    }

    public static class ModalServiceCollectionExtensions
    {
        public static IServiceCollection AddBlazoredModal(this IServiceCollection services)
            => services.AddScoped<IModalService, ModalService>();
    }

    /// <summary>Wraps the app: renders its content, then every open modal over it.</summary>
    public class CascadingBlazoredModal : ComponentBase, IDisposable
    {
        [Inject] private IModalService Modals { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private ModalService Service => (ModalService)Modals;

        protected override void OnInitialized() => Service.Changed += Refresh;

        private void Refresh() => InvokeAsync(StateHasChanged);

        public void Dispose() => Service.Changed -= Refresh;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, ChildContent);
            foreach (var entry in Service.Open)
            {
                builder.OpenComponent<BlazoredModalInstance>(1);
                builder.SetKey(entry);
                builder.AddAttribute(2, nameof(BlazoredModalInstance.Entry), entry);
                builder.CloseComponent();
            }
        }
    }

    /// <summary>One open modal; its content reaches it as a cascading value to close it.</summary>
    public class BlazoredModalInstance : ComponentBase
    {
        [Inject] private IModalService Modals { get; set; }
        [Parameter] public object Entry { get; set; }

        private ModalEntry Modal => (ModalEntry)Entry;

        /// <summary>
        /// Closing here only drops the modal from the open list and hands no result back to the
        /// code that showed it, unlike Blazored.Modal, where closing delivers a ModalResult to that
        /// code.
        /// </summary>
        public Task CloseAsync()
        {
            ((ModalService)Modals).Close(Modal);
            return Task.CompletedTask;
        }

        private void BackgroundClicked()
        {
            if (Modal.Options.DisableBackgroundCancel != true)
            {
                CloseAsync();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var options = Modal.Options;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "blazored-modal-overlay");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BackgroundClicked));
            builder.CloseElement();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", $"blazored-modal position-{options.Position?.ToString().ToLowerInvariant() ?? "center"} {options.Class}");
            if (options.HideHeader != true)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "blazored-modal-header");
                builder.AddContent(7, Modal.Title);
                if (options.HideCloseButton != true)
                {
                    builder.OpenElement(8, "button");
                    builder.AddAttribute(9, "class", "blazored-modal-close");
                    builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseAsync));
                    builder.AddContent(11, "×");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.OpenComponent<CascadingValue<BlazoredModalInstance>>(12);
            builder.AddAttribute(13, "Value", this);
            builder.AddAttribute(14, "IsFixed", true);
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent(0, Modal.Component);
                foreach (var parameter in Modal.Parameters)
                {
                    content.AddAttribute(1, parameter.Key, parameter.Value);
                }
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
