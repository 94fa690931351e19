// Stand-in for Android.Views of Mono.Android: the view tree, layout inflation and the window.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum WindowFeatures { NoTitle = 1 }

    [Flags]
    public enum WindowManagerFlags { Fullscreen = 1024 }

    public class Window
    {
        /// <summary>
        /// An empty body, so flags such as Fullscreen change nothing here, whereas Android applies
        /// them to the window.
        /// </summary>
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
    }

    public class View
    {
        internal Color? Background;
        internal ViewGroup Parent;

        public View(Context context) { Context = context; }

        public Context Context { get; private set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewStates Visibility { get; set; }
        public bool KeepScreenOn { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public event EventHandler Click;

        internal bool HasClick { get { return Click != null; } }

        public bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public void SetBackgroundColor(Color color) { Background = color; }

        /// <summary>
        /// Always true here, and focus never moves. Android returns false when the view cannot take
        /// focus.
        /// </summary>
        public bool RequestFocus() { return true; }

        public bool Post(Action action)
        {
            Device.Post(action);
            return true;
        }

        public T FindViewById<T>(int id) where T : View
        {
            if (Id == id && this is T) return (T)this;
            ViewGroup group = this as ViewGroup;
            if (group != null)
                foreach (View child in group.Children)
                {
                    T found = child.FindViewById<T>(id);
                    if (found != null) return found;
                }
            return null;
        }

        // Builds what the screen needs before it is drawn; true when that started work.
        internal virtual bool Layout() { return false; }

        internal virtual string Details() { return ""; }

        internal void Describe(StringBuilder sb, string indent, string label = "")
        {
            sb.Append(indent + label + GetType().Name);
            if (Id != 0) sb.Append(" #" + Device.NameOf("Id", Id));
            sb.Append(Details());
            if (Background.HasValue) sb.Append(" bg=" + Background.Value);
            if (!Enabled) sb.Append(" disabled");
            if (Visibility != ViewStates.Visible) sb.Append(" " + Visibility.ToString().ToLower());
            sb.AppendLine();
            DescribeChildren(sb, indent + "  ");
        }

        internal virtual void DescribeChildren(StringBuilder sb, string indent) { }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public class LayoutParams
        {
            public const int FillParent = -1;

            /// <summary>
            /// Width and height are dropped here, whereas Android keeps them on the params for
            /// layout.
            /// </summary>
            public LayoutParams(int width, int height) { }
        }

        public int ChildCount { get { return Children.Count; } }

        public View GetChildAt(int index) { return Children[index]; }

        public virtual void AddView(View child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        public void RemoveAllViews() { Children.Clear(); }

        internal override bool Layout()
        {
            bool started = false;
            foreach (View child in Children.ToArray()) started |= child.Layout();
            return started;
        }

        internal override void DescribeChildren(StringBuilder sb, string indent)
        {
            foreach (View child in Children) child.Describe(sb, indent);
        }
    }

    public class LayoutInflater
    {
        internal static readonly LayoutInflater Instance = new LayoutInflater();
        const string AndroidNs = "http://schemas.android.com/apk/res/android";

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view = Inflate(root == null ? Android.App.Application.Context : root.Context, resource);
            if (root != null && attachToRoot) root.AddView(view);
            return view;
        }

        // Reads Resources/layout/NAME.axml, NAME being the app designer's name for the id.
        internal View Inflate(Context context, int resource)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Combine(Device.AppDir, "Resources", "layout", Device.NameOf("Layout", resource) + ".axml"));
            return Create(context, doc.DocumentElement);
        }

        View Create(Context context, XmlElement el)
        {
            View view;
            switch (el.LocalName)
            {
                case "LinearLayout": view = new LinearLayout(context); break;
                case "RadioGroup": view = new RadioGroup(context); break;
                case "ListView": view = new ListView(context); break;
                case "TextView": view = new TextView(context); break;
                case "EditText": view = new EditText(context); break;
                case "Button": view = new Button(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ImageButton": view = new ImageButton(context); break;
                case "SeekBar": view = new SeekBar(context); break;
                case "VideoView": view = new VideoView(context); break;
                case "View": view = new View(context); break;
                default: throw new Exception("unknown view " + el.LocalName);
            }
            // Only android:id and android:text are read. Every other attribute, such as sizes,
            // colors or visibility, is ignored here, unlike Android's inflater, which applies
            // them.
            string id = el.GetAttribute("id", AndroidNs);
            if (id.StartsWith("@+id/")) view.Id = Device.IdOf(id.Substring(5));
            string text = el.GetAttribute("text", AndroidNs);
            if (view is TextView) ((TextView)view).Text = text;
            foreach (XmlNode child in el.ChildNodes)
                if (child is XmlElement) ((ViewGroup)view).AddView(Create(context, (XmlElement)child));
            return view;
        }
    }
}
