// Stand-in for Android.Widget of Mono.Android: the widgets, lists and adapters the screens use.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        string text = "";
        Color? textColor;

        public TextView(Context context) : base(context) { }

        public string Text { get { return text; } set { text = value ?? ""; } }
        public float TextSize { get; private set; } = 14f;

        public void SetTextColor(Color color) { textColor = color; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSize = unit == ComplexUnitType.Px ? size : size * Android.App.Application.Context.Resources.DisplayMetrics.Density;
        }

        internal override string Details()
        {
            return " \"" + Text.Replace("\n", "\\n") + "\"" + (textColor.HasValue ? " color=" + textColor.Value : "") + " size=" + TextSize.ToString("0.#");
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; private set; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (value && Parent is RadioGroup)
                    foreach (View sibling in Parent.Children.ToArray())
                        if (sibling != this && sibling is CompoundButton) ((CompoundButton)sibling).Checked = false;
                if (CheckedChange != null) CheckedChange(this, new CheckedChangeEventArgs(value));
            }
        }

        internal override string Details() { return (isChecked ? " (x)" : " ( )") + base.Details(); }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }

        internal override void DescribeChildren(StringBuilder sb, string indent)
        {
            int n = 0;
            foreach (View child in Children)
                if (child is RadioButton) child.Describe(sb, indent, "[" + n++ + "] ");
        }
    }

    public class ImageView : View
    {
        string source = "";

        public ImageView(Context context) : base(context) { }

        public void SetImageDrawable(Drawable drawable) { source = drawable == null ? "" : drawable.Source; }

        public void SetImageResource(int resId) { source = "@drawable/" + Device.NameOf("Drawable", resId); }

        internal override string Details() { return " src=" + source; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
    }

    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }

        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public int SecondaryProgress { get; set; }

        internal override string Details() { return " progress=" + Progress + "/" + Max + " buffered=" + SecondaryProgress; }
    }

    public abstract class BaseAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class ArrayAdapter : BaseAdapter
    {
        /// <summary>
        /// A fixed empty adapter in this stub: it has no items, no constructor that takes data, and
        /// GetView returns null. Android's ArrayAdapter holds a list of items and builds a row for
        /// each.
        /// </summary>
        public override int Count { get { return 0; } }
        public override long GetItemId(int position) { return position; }
        public override View GetView(int position, View convertView, ViewGroup parent) { return null; }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }
    }

    public class ListView : AdapterView
    {
        BaseAdapter adapter;
        List<View> rows;

        public ListView(Context context) : base(context) { }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public BaseAdapter Adapter
        {
            get { return adapter; }
            set { adapter = value; rows = null; }
        }

        internal override bool Layout()
        {
            if (adapter == null || rows != null) return false;
            rows = new List<View>();
            // Every row is built at once and convertView is always null, so nothing is recycled.
            // Android's ListView builds only the rows on screen and passes back old rows for
            // reuse.
            for (int i = 0; i < adapter.Count; i++)
            {
                View row = adapter.GetView(i, null, this);
                row.Parent = this;
                rows.Add(row);
            }
            return true;
        }

        // A row with its own Click handler takes the tap; otherwise ItemClick fires.
        internal View Row(int position)
        {
            if (rows == null || position < 0 || position >= rows.Count) throw new Exception("no row " + position);
            return rows[position];
        }

        internal void Tap(View row, int position)
        {
            if (row.HasClick) row.PerformClick();
            else if (ItemClick != null) ItemClick(this, new ItemClickEventArgs(this, row, position, adapter.GetItemId(position)));
        }

        internal override void DescribeChildren(StringBuilder sb, string indent)
        {
            if (rows == null) return;
            for (int i = 0; i < rows.Count; i++) rows[i].Describe(sb, indent, "[" + i + "] ");
        }
    }

    public class MediaController
    {
        /// <summary>
        /// The context is ignored and no controls are ever shown, unlike Android's MediaController,
        /// which draws play, pause and seek controls.
        /// </summary>
        public MediaController(Context context) { }
    }

    // Plays its URI through a MediaPlayer stand-in; a URI that cannot be fetched shows Android's
    // error dialog, whose OK reports completion.
    public class VideoView : View
    {
        Android.Net.Uri uri;
        MediaPlayer player;
        MediaPlayer.IOnPreparedListener prepared;
        MediaPlayer.IOnCompletionListener completion;

        public VideoView(Context context) : base(context) { }

        public int CurrentPosition { get { return player == null ? 0 : player.CurrentPosition; } }
        public int Duration { get { return player == null ? -1 : player.Duration; } }

        public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener listener) { prepared = listener; }
        public void SetOnCompletionListener(MediaPlayer.IOnCompletionListener listener) { completion = listener; }
        public void SetVideoURI(Android.Net.Uri uri) { this.uri = uri; }
        /// <summary>
        /// Ignored here, whereas Android attaches the controller to the video.
        /// </summary>
        public void SetMediaController(MediaController controller) { }

        public void Start()
        {
            if (player != null) { player.Start(); return; }
            player = MediaPlayer.Create(Context, uri);
            if (player == null)
            {
                new Android.App.AlertDialog.Builder(Context).SetMessage("Can't play this video.")
                    .SetPositiveButton("OK", (s, e) => { if (completion != null) completion.OnCompletion(null); }).Show();
                return;
            }
            player.SetOnCompletionListener(completion);
            Device.Post(() => { if (prepared != null) prepared.OnPrepared(player); });
            player.Start();
        }

        internal override string Details() { return " uri=" + uri + (player != null && player.IsPlaying ? " playing" : ""); }
    }
}
