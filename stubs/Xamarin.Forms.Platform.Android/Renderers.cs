// Stand-in for the renderer and effect bases of Xamarin.Forms on Android. A renderer joins a
// shared element to a native view; nothing is drawn. Platform.CreateRendererWithContext is what
// the device calls for an element it shows: the element becomes platform-enabled (so its
// alerts are delivered) and its effects attach to the native control.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        /// <summary>
        /// The context is ignored here. Xamarin.Forms hands it to the Android view base.
        /// </summary>
        public VisualElementRenderer(Context context) { }

        protected VisualElementRenderer() { }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public global::Android.Views.View View => this;

        public global::Android.Views.ViewGroup ViewGroup => this;

        /// <summary>The native view the element's effects work on.</summary>
        protected virtual global::Android.Views.View NativeControl => this;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
            ((IElementController)element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                Platform.Set(platformEffect, "Container", this);
                Platform.Set(platformEffect, "Control", NativeControl);
                Platform.Set(platformEffect, "Element", Element);
                typeof(Effect).GetMethod("SendAttached", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(effect, null);
            }
        }
    }

    public class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        public ViewRenderer(Context context) : base(context) { }

        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected override global::Android.Views.View NativeControl => Control;

        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    /// <summary>The renderer of an element no export names: an entry gets an edit text, masked when it is a password.</summary>
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public global::Android.Views.View Control { get; private set; }

        protected override global::Android.Views.View NativeControl => Control;

        protected override void OnElementChanged(ElementChangedEventArgs<VisualElement> e) =>
            Control = e.NewElement is Entry entry
                ? new global::Android.Widget.EditText { Right = 1080, TransformationMethod = entry.IsPassword ? global::Android.Text.Method.PasswordTransformationMethod.Instance : null }
                : new global::Android.Views.View();
    }

    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context) { }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e) => SetNativeControl(new global::Android.Widget.SearchView());
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e) => SetNativeControl(new global::Android.Widget.ListView());
    }

    public class CellRenderer { }

    public class ViewCellRenderer : CellRenderer { }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View> { }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element) =>
            renderers.TryGetValue(element, out var renderer) ? renderer : null;

        /// <summary>The renderer exported for the element's type (or the default one), joined to the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            // An element with no export gets DefaultRenderer, so an Entry becomes a plain EditText
            // in this stub. Xamarin.Forms exports its own renderers for built-in elements such as
            // Entry.
            var type = Registrar.Registered.GetHandlerType(element.GetType()) ?? typeof(DefaultRenderer);
            var renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null
                ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type));
            Set(element, "IsPlatformEnabled", true);
            renderers.AddOrUpdate(element, renderer);
            renderer.SetElement(element);
            return renderer;
        }

        internal static void Set(object target, string property, object value)
        {
            var type = target.GetType();
            PropertyInfo info = null;
            while (info?.SetMethod == null)
            {
                info = type.GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            info.SetValue(target, value);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context) { }
    }

    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context) { }
    }

    public class MasterDetailPageRenderer : global::Android.Support.V4.Widget.DrawerLayout, IVisualElementRenderer
    {
        public MasterDetailPageRenderer(Context context) { }

        public VisualElement Element { get; private set; }

        public global::Android.Views.View View => this;

        /// <summary>
        /// Only stores the element. Unlike the Xamarin.Forms renderer, it raises no element-changed
        /// event, builds nothing for the master and detail pages, and sets no effect provider.
        /// </summary>
        public void SetElement(VisualElement element) => Element = element;
    }
}
