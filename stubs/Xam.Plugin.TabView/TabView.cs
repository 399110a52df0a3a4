// Stand-in for Xam.Plugin.TabView: the position events a page handles.
namespace Xam.Plugin.TabView
{
    public class PositionChangingEventArgs : System.EventArgs
    {
        public bool Canceled { get; set; }
        public int NewPosition { get; set; }
        public int OldPosition { get; set; }
    }

    public class PositionChangedEventArgs : System.EventArgs
    {
        public int NewPosition { get; set; }
        public int OldPosition { get; set; }
    }
}
