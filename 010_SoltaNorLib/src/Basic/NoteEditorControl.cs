/*
 * An editor panel with a multiline text box and width and height spin boxes, each limited to 32
 * through 800, that raises NoteTextChanged and NoteSizeChanged when the user changes them. The
 * NoteText and NoteSize setters set blockEvents while they assign, so values pushed in from code
 * raise neither event. Event subscriptions are added and removed through compare-and-swap loops on
 * the backing delegate fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SoltaNor.Lib.Basic
{  
  internal class NoteEditorControl: UserControl
  {
    /// <summary>
    /// Backing delegate for NoteSizeChanged; it is combined by the accessors below and invoked
    /// directly by OnNoteSizeChanged.
    /// </summary>
    private EventHandler NoteSizeChangedHandler;
    /// <summary>Eventhandler für die Änderungen der Notiz-Grösse.</summary>
    public event EventHandler NoteSizeChanged
    {
      add
      {
        EventHandler prevHandler;
        EventHandler curHandler = NoteSizeChangedHandler;
        // Builds the combined delegate from the value last read and swaps it in only if the field
        // still holds that value; otherwise the field changed meanwhile and the loop retries with
        // the newer value.
        do
        {
          prevHandler = curHandler;
          curHandler = System.Threading.Interlocked.CompareExchange(
              ref NoteSizeChangedHandler, prevHandler + value, prevHandler);
        }
        while (curHandler != prevHandler);
      }

      remove
      {
        EventHandler prevHandler;
        EventHandler curHandler = NoteSizeChangedHandler;
        do
        {
          prevHandler = curHandler;
          // Same retry loop as add, removing the handler instead.
          curHandler = System.Threading.Interlocked.CompareExchange(
              ref NoteSizeChangedHandler, prevHandler - value, prevHandler);
        }
        while (curHandler != prevHandler);
      }
    }

    private EventHandler NoteTextChangedHandler;
    /// <summary>Eventhandler für die Änderungen des Notiz-Textes.</summary>
    public event EventHandler NoteTextChanged
    {
      add
      {
        EventHandler prevHandler;
        EventHandler curHandler = NoteTextChangedHandler;
        do
        {
          prevHandler = curHandler;
          curHandler = System.Threading.Interlocked.CompareExchange(
              ref NoteTextChangedHandler, prevHandler + value, prevHandler);
        }
        while (curHandler != prevHandler);
      }

      remove
      {
        EventHandler prevHandler;
        EventHandler curHandler = NoteTextChangedHandler;
        do
        {
          prevHandler = curHandler;
          curHandler = System.Threading.Interlocked.CompareExchange(
              ref NoteTextChangedHandler, prevHandler - value, prevHandler);
        }
        while (curHandler != prevHandler);
      }
    }


    public NoteEditorControl()
    {
      InitializeComponent();
    }

    /// <summary>Setzt/liest die aktuelle Grösse der Notiz.</summary>
    public Size NoteSize
    {
      get
      {
        // The spin box decimals are truncated to int; the defaults from InitializeComponent give
        // 200x100.
        return new Size((int)numWidth.Value, (int)numHeight.Value);
      }
      set
      {
        blockEvents = true; // Zyklisches Auslösen von Ereignissen verhindern.
        numWidth.Value = value.Width;
        numHeight.Value = value.Height;
        blockEvents = false;
      }
    }


    /// <summary>Setzt/liest dei aktuelle Inhalt der Notiz.</summary>
    public string NoteText
    {
      get
      {
        return txt.Text;
      }
      set
      {
        blockEvents = true; // Zyklisches Auslösen von Ereignissen verhindern
        txt.Text = value;
        blockEvents = false;
      }
    }

    protected void OnNoteTextChanged()
    {
      // Nothing is raised while blockEvents is set or when no handler is attached.
      if(!blockEvents && NoteTextChangedHandler != null)
      {
        NoteTextChangedHandler(this, EventArgs.Empty);
      }
    }

    protected void OnNoteSizeChanged()
    {
      if(!blockEvents && NoteSizeChangedHandler != null)
      {
        NoteSizeChangedHandler(this, EventArgs.Empty);
      }
    }

    #region Ereignisbehandlung
    
    private void txt_TextChanged(object sender, EventArgs e)
    {
      OnNoteTextChanged();
    }

    /// <summary>
    /// Key presses raise the text event as well as TextChanged, so one typed character can raise it
    /// twice.
    /// </summary>
    private void txt_KeyPress(object sender, KeyPressEventArgs e)
    {
      OnNoteTextChanged();
    }

    private void numWidth_ValueChanged(object sender, EventArgs e)
    {
      OnNoteSizeChanged();
    }

    private void numHeight_ValueChanged(object sender, EventArgs e)
    {
      OnNoteSizeChanged();
    }
    #endregion

    #region Vom Designer benötigt

    /// <summary>
    /// Disposes the designer component container when disposing, then the base control.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: labels and spin boxes in one row at the top, with the text box below
    /// anchored on all sides so it grows with the panel.
    /// </summary>
    private void InitializeComponent()
    {
      this.txt = new System.Windows.Forms.TextBox();
      this.numWidth = new System.Windows.Forms.NumericUpDown();
      this.lblWidth = new System.Windows.Forms.Label();
      this.lblHeight = new System.Windows.Forms.Label();
      this.numHeight = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.numWidth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.numHeight)).BeginInit();
      this.SuspendLayout();
      // 
      // txt
      // 
      this.txt.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
      this.txt.Location = new System.Drawing.Point(3, 26);
      this.txt.Margin = new System.Windows.Forms.Padding(3, 2, 3, 3);
      this.txt.Multiline = true;
      this.txt.Name = "txt";
      this.txt.Size = new System.Drawing.Size(230, 169);
      this.txt.TabIndex = 0;
      this.txt.TextChanged += new System.EventHandler(this.txt_TextChanged);
      this.txt.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
      // 
      // numWidth
      // 
      this.numWidth.Location = new System.Drawing.Point(42, 3);
      this.numWidth.Margin = new System.Windows.Forms.Padding(1, 3, 3, 1);
      this.numWidth.Maximum = new decimal(new int[] {
            800,
            0,
            0,
            0});
      this.numWidth.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
      this.numWidth.Name = "numWidth";
      this.numWidth.Size = new System.Drawing.Size(48, 20);
      this.numWidth.TabIndex = 2;
      this.numWidth.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
      this.numWidth.ValueChanged += new System.EventHandler(this.numWidth_ValueChanged);
      // 
      // lblWidth
      // 
      this.lblWidth.AutoSize = true;
      this.lblWidth.Location = new System.Drawing.Point(3, 5);
      this.lblWidth.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
      this.lblWidth.Name = "lblWidth";
      this.lblWidth.Size = new System.Drawing.Size(37, 13);
      this.lblWidth.TabIndex = 3;
      this.lblWidth.Text = "Breite:";
      // 
      // lblHeight
      // 
      this.lblHeight.AutoSize = true;
      this.lblHeight.Location = new System.Drawing.Point(96, 5);
      this.lblHeight.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
      this.lblHeight.Name = "lblHeight";
      this.lblHeight.Size = new System.Drawing.Size(36, 13);
      this.lblHeight.TabIndex = 5;
      this.lblHeight.Text = "Höhe:";
      // 
      // numHeight
      // 
      this.numHeight.Location = new System.Drawing.Point(134, 3);
      this.numHeight.Margin = new System.Windows.Forms.Padding(1, 3, 3, 1);
      this.numHeight.Maximum = new decimal(new int[] {
            800,
            0,
            0,
            0});
      this.numHeight.Minimum = new decimal(new int[] {
            32,
            0,
            0,
            0});
      this.numHeight.Name = "numHeight";
      this.numHeight.Size = new System.Drawing.Size(48, 20);
      this.numHeight.TabIndex = 4;
      this.numHeight.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
      this.numHeight.ValueChanged += new System.EventHandler(this.numHeight_ValueChanged);
      // 
      // NoteEditorControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.lblHeight);
      this.Controls.Add(this.numHeight);
      this.Controls.Add(this.lblWidth);
      this.Controls.Add(this.numWidth);
      this.Controls.Add(this.txt);
      this.Name = "NoteEditorControl";
      this.Size = new System.Drawing.Size(236, 198);
      ((System.ComponentModel.ISupportInitialize)(this.numWidth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.numHeight)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>Blockt die Auslösung von Events (z.B. vor aufwändigen
    /// Operationen, die mehrere Ereignisse auslösen würden).</summary>
    private bool blockEvents = false;
    private System.ComponentModel.IContainer components;
    private TextBox txt;
    private NumericUpDown numWidth;
    private Label lblWidth;
    private Label lblHeight;
    private NumericUpDown numHeight;
  }
}
