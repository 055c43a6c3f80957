/*
 * Shows a fixed-size, always-on-top dialog owned by the Rhino main window, with an optional image,
 * a "value / max" label, a progress bar and an Esc hint. Callers build it with a range, show it,
 * and call Increment as work advances. Increment queues the bar and label update on the UI thread,
 * then asks Rhino to redraw the active document's views.
 */
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using System;

public class ProgressWindow : Form
{
    private int _min;
    private int _max;
    private readonly ProgressBar _bar;
    private readonly Label _label;
    private readonly string _baseText;
    private readonly ImageView _image;
    public ProgressWindow(int min, int max, string title, string label, string resourceId = null)
    {
        _min = min;
        _max = max;

        _baseText = label;
        Title = title;
        ClientSize = new Size(550, 350); // width, height
        ShowInTaskbar = false;           // keep the window out of the taskbar
        Resizable = false;
        Maximizable = false;
        Minimizable = false;
        Topmost = true;

        Image imgData = null;
        if (!string.IsNullOrEmpty(resourceId))
        {
            imgData = Bitmap.FromResource(resourceId);
        }
        _image = new ImageView { Image = imgData };

        _bar = new ProgressBar { MinValue = min, MaxValue = max, Value = min };
        // The given prefix is followed directly by the number, so any separator has to be part of
        // the prefix.
        _label = new Label { Text = $"{label}{min} / {max}" };

        var layout = new DynamicLayout
        {
            Padding = new Padding(20),
            Spacing = new Size(10, 8)
        };
        layout.AddRow(new StackLayout()
        {
            Items = { _image },
            HorizontalContentAlignment = HorizontalAlignment.Center
        });
        layout.AddRow(_label);
        layout.AddRow(_bar);
        layout.AddRow(new Label { Text = "Press Esc button to stop the analysis...", Font = new Font("Times New Roman", 10f, FontStyle.Italic) });
        layout.Add((Control)null);
        Content = layout;
        Owner = RhinoEtoApp.MainWindow;
        ShowInTaskbar = false;
    }
    public ProgressWindow(int min, int max, string title, string label, Image image)
        : this(min, max, title, label, resourceId: null)
    {
        _image.Image = image;
    }
    public void Increment(int step)
    {
        Application.Instance.AsyncInvoke(() =>
        {
            // Clamps into [min, max]: with min 0, max 10 and a value of 9, a step of 3 gives 12,
            // which is stored and shown as 10.
            int val = Math.Min(Math.Max(_bar.Value + step, _min), _max);
            _bar.Value = val;
            _label.Text = $"{_baseText}{val} / {_max}";
        });

        RhinoDoc.ActiveDoc.Views.Redraw();
    }
}
