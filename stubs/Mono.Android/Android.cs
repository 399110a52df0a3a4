// Stand-in for Mono.Android, the Android API as .NET sees it: plain types with the members the
// Android head and the Xamarin.Forms platform stand-in call. The main looper runs the app's main
// thread; views keep their state in fields, and nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing in this stub, unlike Mono.Android, where Dispose releases the Java peer.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Android.OS
{
    public class Bundle { }

    /// <summary>The main thread: runs what is posted to it, in order, with itself as the synchronization context.</summary>
    public sealed class Looper : SynchronizationContext
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        long lastWork = Environment.TickCount64;
        volatile bool working;

        public static Looper MainLooper => main.Value;

        Looper()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>How long the main thread has had nothing to do.</summary>
        public TimeSpan IdleFor => working || queue.Count > 0 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(Environment.TickCount64 - Interlocked.Read(ref lastWork));

        public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (IsCurrentThread)
                callback(state);
            else
                using (var done = new ManualResetEventSlim())
                {
                    queue.Add(() => { try { callback(state); } finally { done.Set(); } });
                    done.Wait();
                }
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                working = true;
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    // The exception is only logged and the loop goes on, where Android would crash
                    // the app.
                    Console.Error.WriteLine("Unhandled on the main thread: " + e);
                }
                Interlocked.Exchange(ref lastWork, Environment.TickCount64);
                working = false;
            }
        }
    }

    public class Handler
    {
        readonly Looper looper;

        public Handler(Looper looper) { this.looper = looper; }

        public bool Post(Action action)
        {
            looper.Post(_ => action(), null);
            // Always true in this stub; Android returns false when the looper is quitting.
            return true;
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}

namespace Android.Content
{
    public class Context
    {
        /// <summary>Activities started by the app, for the device to launch.</summary>
        public static event Action<Type> ActivityStarted;

        /// <summary>
        /// Only raises ActivityStarted with the type; no activity is created or started here.
        /// </summary>
        public void StartActivity(Type type) => ActivityStarted?.Invoke(type);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Content.Context
    {
        public Views.Window Window { get; } = new Views.Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }

        /// <summary>What the system does to start an activity.</summary>
        public void Create(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public virtual void OnBackPressed() => Finish();

        public void Finish() => IsFinishing = true;
    }
}

namespace Android.Graphics
{
    public class Canvas { }

    public struct Color
    {
        readonly int argb;
        Color(int argb) { this.argb = argb; }
        public static Color Transparent => new Color(0);
        public static Color Gray => new Color(unchecked((int)0xFF888888));
        public int ToArgb() => argb;
    }

    public class Rect
    {
        public int Left, Top, Right, Bottom;
        public int Width() => Right - Left;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable
    {
        public Rect Bounds { get; set; } = new Rect();
    }

    public class GradientDrawable : Drawable
    {
        public enum Orientation { RightLeft }

        /// <summary>
        /// The colors are ignored here, as is the radius in SetCornerRadius, so the drawable
        /// carries no appearance, unlike Android.
        /// </summary>
        public GradientDrawable(Orientation orientation, int[] colors) { }

        public void SetCornerRadius(float radius) { }
    }
}

namespace Android.Views
{
    using Android.Graphics.Drawables;

    public enum MotionEventActions { Down, Up, Move }

    [Flags]
    public enum GravityFlags { Left = 3 }

    public class MotionEvent
    {
        readonly float x;
        /// <summary>x is within the view, from its left edge.</summary>
        public MotionEvent(MotionEventActions action, float x) { Action = action; this.x = x; }
        public MotionEventActions Action { get; }
        public float GetX() => x;
    }

    public class Window
    {
        public View DecorView { get; } = new ViewGroup();
    }

    public class View : Java.Lang.Object
    {
        public interface IOnClickListener { void OnClick(View v); }
        public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }

        public int Id { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Width => Right - Left;
        public float Elevation { get; set; }
        public bool NestedScrollingEnabled { get; set; } = true;
        public Drawable Background { get; set; }
        public int BackgroundResource { get; private set; }
        public IOnTouchListener TouchListener { get; private set; }

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public void SetOnTouchListener(IOnTouchListener listener) => TouchListener = listener;

        /// <summary>A touch on the view, as the system delivers it.</summary>
        public bool DispatchTouchEvent(MotionEvent e) => TouchListener?.OnTouch(this, e) ?? false;

        /// <summary>
        /// Checks only this view's own id, never its children, unlike Android, which searches the
        /// whole subtree of a view group.
        /// </summary>
        public T FindViewById<T>(int id) where T : View => Id == id ? this as T : null;

        protected virtual void OnDraw(Graphics.Canvas canvas) { }

        protected virtual void OnAttachedToWindow() { }
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => children[index];

        public void AddView(View child)
        {
            children.Add(child);
            OnViewAdded(child);
        }

        public virtual void OnViewAdded(View child) { }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod { }

    public class PasswordTransformationMethod : ITransformationMethod
    {
        public static PasswordTransformationMethod Instance { get; } = new PasswordTransformationMethod();
    }
}

namespace Android.Widget
{
    using Android.Graphics.Drawables;
    using Android.Views;

    public class LinearLayout : ViewGroup { }

    public class FrameLayout : ViewGroup
    {
        public Drawable Foreground { get; set; }
    }

    public class ListView : ViewGroup { }

    public class SearchView : LinearLayout { }

    public class Toolbar : ViewGroup
    {
        public View.IOnClickListener NavigationOnClickListener { get; private set; }

        public void SetNavigationOnClickListener(View.IOnClickListener listener) => NavigationOnClickListener = listener;
    }

    public class TextView : View
    {
        readonly Drawable[] drawables = new Drawable[4];

        public Text.Method.ITransformationMethod TransformationMethod { get; set; }

        /// <summary>The resource ids of the start, top, end and bottom drawables (0 for none).</summary>
        public int[] CompoundDrawableIds { get; } = new int[4];

        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(int start, int top, int end, int bottom)
        {
            var ids = new[] { start, top, end, bottom };
            for (var i = 0; i < 4; i++)
            {
                CompoundDrawableIds[i] = ids[i];
                // The bounds are a fixed 48 by 48 rather than each drawable's intrinsic size, as
                // Android would use.
                drawables[i] = ids[i] == 0 ? null : new Drawable { Bounds = new Graphics.Rect { Right = 48, Bottom = 48 } };
            }
        }

        public Drawable[] GetCompoundDrawables() => (Drawable[])drawables.Clone();
    }

    public class EditText : TextView { }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : Android.Views.ViewGroup
    {
        public Android.Views.View.IOnClickListener NavigationOnClickListener { get; private set; }

        public void SetNavigationOnClickListener(Android.Views.View.IOnClickListener listener) => NavigationOnClickListener = listener;
    }
}

namespace Android.Support.V4.Widget
{
    public class DrawerLayout : Android.Views.ViewGroup
    {
        public bool IsDrawerOpen { get; private set; }

        /// <summary>
        /// The gravity is ignored in this stub; Android throws if no drawer has that gravity.
        /// </summary>
        public void OpenDrawer(int gravity) => IsDrawerOpen = true;
    }
}

namespace Android.Support.Design.Widget
{
    public class TabLayout : Android.Views.ViewGroup
    {
        public const int ModeScrollable = 0;
        public int TabMode { get; set; } = 1;
    }
}

namespace Android
{
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Android.Views.Animations
{
    public class Animation { }
}
