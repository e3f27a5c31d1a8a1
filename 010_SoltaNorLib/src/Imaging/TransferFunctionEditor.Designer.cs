namespace SoltaNor.Lib.Imaging
{
  partial class TransferFunctionEditor
  {
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Verwendete Ressourcen bereinigen.
    /// </summary>
    /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
        components.Dispose();
      
      base.Dispose(disposing);
    }

    #region Vom Komponenten-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung. 
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.panelCurve = new System.Windows.Forms.Panel();
      this.scalaInput = new System.Windows.Forms.Panel();
      this.scalaOutput = new System.Windows.Forms.Panel();
      this.lblInput = new System.Windows.Forms.Label();
      this.scalaResult = new System.Windows.Forms.Panel();
      this.lblOutput = new System.Windows.Forms.Label();
      this.btnSmooth = new System.Windows.Forms.Button();
      this.btnContrastHigher = new System.Windows.Forms.Button();
      this.btnContrastLower = new System.Windows.Forms.Button();
      this.btnReset = new System.Windows.Forms.Button();
      this.btnBrightnesHigher = new System.Windows.Forms.Button();
      this.btnBrightnesLower = new System.Windows.Forms.Button();
      this.btnInvertH = new System.Windows.Forms.Button();
      this.btnNoise = new System.Windows.Forms.Button();
      this.btnThresh = new System.Windows.Forms.Button();
      this.btnSolarize = new System.Windows.Forms.Button();
      this.btnTooth = new System.Windows.Forms.Button();
      this.btnInvertV = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // panelCurve
      // 
      this.panelCurve.BackColor = System.Drawing.Color.White;
      this.panelCurve.Location = new System.Drawing.Point(1, 18);
      this.panelCurve.Name = "panelCurve";
      this.panelCurve.Size = new System.Drawing.Size(258, 258);
      this.panelCurve.TabIndex = 1;
      this.panelCurve.MouseLeave += new System.EventHandler(this.panelCurve_MouseLeave);
      this.panelCurve.Paint += new System.Windows.Forms.PaintEventHandler(this.panelCurve_Paint);
      this.panelCurve.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCurve_MouseMove);
      this.panelCurve.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelCurve_MouseDown);
      this.panelCurve.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelCurve_MouseUp);
      // 
      // scalaInput
      // 
      this.scalaInput.BackColor = System.Drawing.Color.White;
      this.scalaInput.Location = new System.Drawing.Point(260, 18);
      this.scalaInput.Name = "scalaInput";
      this.scalaInput.Size = new System.Drawing.Size(16, 258);
      this.scalaInput.TabIndex = 2;
      this.scalaInput.Paint += new System.Windows.Forms.PaintEventHandler(this.scalaInput_Paint);
      // 
      // scalaOutput
      // 
      this.scalaOutput.BackColor = System.Drawing.Color.White;
      this.scalaOutput.Location = new System.Drawing.Point(1, 1);
      this.scalaOutput.Name = "scalaOutput";
      this.scalaOutput.Size = new System.Drawing.Size(258, 16);
      this.scalaOutput.TabIndex = 0;
      this.scalaOutput.Paint += new System.Windows.Forms.PaintEventHandler(this.scalaOutput_Paint);
      // 
      // lblInput
      // 
      this.lblInput.Location = new System.Drawing.Point(3, 297);
      this.lblInput.Name = "lblInput";
      this.lblInput.Size = new System.Drawing.Size(126, 15);
      this.lblInput.TabIndex = 4;
      this.lblInput.Text = "Eingabe: 0";
      // 
      // scalaResult
      // 
      this.scalaResult.BackColor = System.Drawing.Color.White;
      this.scalaResult.Location = new System.Drawing.Point(1, 277);
      this.scalaResult.Name = "scalaResult";
      this.scalaResult.Size = new System.Drawing.Size(258, 16);
      this.scalaResult.TabIndex = 3;
      this.scalaResult.Paint += new System.Windows.Forms.PaintEventHandler(this.scalaResult_Paint);
      // 
      // lblOutput
      // 
      this.lblOutput.Location = new System.Drawing.Point(134, 297);
      this.lblOutput.Name = "lblOutput";
      this.lblOutput.Size = new System.Drawing.Size(125, 15);
      this.lblOutput.TabIndex = 5;
      this.lblOutput.Text = "Ausgabe: 0";
      // 
      // btnSmooth
      // 
      this.btnSmooth.Location = new System.Drawing.Point(205, 338);
      this.btnSmooth.Margin = new System.Windows.Forms.Padding(0);
      this.btnSmooth.Name = "btnSmooth";
      this.btnSmooth.Size = new System.Drawing.Size(68, 23);
      this.btnSmooth.TabIndex = 16;
      this.btnSmooth.Text = "Glätten";
      this.btnSmooth.UseVisualStyleBackColor = true;
      this.btnSmooth.Click += new System.EventHandler(this.btnSmooth_Click);
      // 
      // btnContrastHigher
      // 
      this.btnContrastHigher.Location = new System.Drawing.Point(69, 338);
      this.btnContrastHigher.Margin = new System.Windows.Forms.Padding(0);
      this.btnContrastHigher.Name = "btnContrastHigher";
      this.btnContrastHigher.Size = new System.Drawing.Size(68, 23);
      this.btnContrastHigher.TabIndex = 12;
      this.btnContrastHigher.Text = "Kontrast +";
      this.btnContrastHigher.UseVisualStyleBackColor = true;
      this.btnContrastHigher.Click += new System.EventHandler(this.btnContrastHigher_Click);
      // 
      // btnContrastLower
      // 
      this.btnContrastLower.Location = new System.Drawing.Point(69, 361);
      this.btnContrastLower.Margin = new System.Windows.Forms.Padding(0);
      this.btnContrastLower.Name = "btnContrastLower";
      this.btnContrastLower.Size = new System.Drawing.Size(68, 23);
      this.btnContrastLower.TabIndex = 13;
      this.btnContrastLower.Text = "Kontrast -";
      this.btnContrastLower.UseVisualStyleBackColor = true;
      this.btnContrastLower.Click += new System.EventHandler(this.btnContrastLower_Click);
      // 
      // btnReset
      // 
      this.btnReset.Location = new System.Drawing.Point(1, 315);
      this.btnReset.Margin = new System.Windows.Forms.Padding(0);
      this.btnReset.Name = "btnReset";
      this.btnReset.Size = new System.Drawing.Size(68, 23);
      this.btnReset.TabIndex = 6;
      this.btnReset.Text = "Reset";
      this.btnReset.UseVisualStyleBackColor = true;
      this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
      // 
      // btnBrightnesHigher
      // 
      this.btnBrightnesHigher.Location = new System.Drawing.Point(1, 338);
      this.btnBrightnesHigher.Margin = new System.Windows.Forms.Padding(0);
      this.btnBrightnesHigher.Name = "btnBrightnesHigher";
      this.btnBrightnesHigher.Size = new System.Drawing.Size(68, 23);
      this.btnBrightnesHigher.TabIndex = 10;
      this.btnBrightnesHigher.Text = "Helligkeit +";
      this.btnBrightnesHigher.UseVisualStyleBackColor = true;
      this.btnBrightnesHigher.Click += new System.EventHandler(this.btnBrightnesHigher_Click);
      // 
      // btnBrightnesLower
      // 
      this.btnBrightnesLower.Location = new System.Drawing.Point(0, 361);
      this.btnBrightnesLower.Margin = new System.Windows.Forms.Padding(0);
      this.btnBrightnesLower.Name = "btnBrightnesLower";
      this.btnBrightnesLower.Size = new System.Drawing.Size(68, 23);
      this.btnBrightnesLower.TabIndex = 11;
      this.btnBrightnesLower.Text = "Helligkeit -";
      this.btnBrightnesLower.UseVisualStyleBackColor = true;
      this.btnBrightnesLower.Click += new System.EventHandler(this.btnBrightnesLower_Click);
      // 
      // btnInvertH
      // 
      this.btnInvertH.Location = new System.Drawing.Point(137, 338);
      this.btnInvertH.Margin = new System.Windows.Forms.Padding(0);
      this.btnInvertH.Name = "btnInvertH";
      this.btnInvertH.Size = new System.Drawing.Size(68, 23);
      this.btnInvertH.TabIndex = 14;
      this.btnInvertH.Text = "Invert. H.";
      this.btnInvertH.UseVisualStyleBackColor = true;
      this.btnInvertH.Click += new System.EventHandler(this.btnInvertH_Click);
      // 
      // btnNoise
      // 
      this.btnNoise.Location = new System.Drawing.Point(205, 361);
      this.btnNoise.Margin = new System.Windows.Forms.Padding(0);
      this.btnNoise.Name = "btnNoise";
      this.btnNoise.Size = new System.Drawing.Size(68, 23);
      this.btnNoise.TabIndex = 17;
      this.btnNoise.Text = "Rauschen";
      this.btnNoise.UseVisualStyleBackColor = true;
      this.btnNoise.Click += new System.EventHandler(this.btnNoise_Click);
      // 
      // btnThresh
      // 
      this.btnThresh.Location = new System.Drawing.Point(69, 315);
      this.btnThresh.Margin = new System.Windows.Forms.Padding(0);
      this.btnThresh.Name = "btnThresh";
      this.btnThresh.Size = new System.Drawing.Size(68, 23);
      this.btnThresh.TabIndex = 7;
      this.btnThresh.Text = "Schwelle";
      this.btnThresh.UseVisualStyleBackColor = true;
      this.btnThresh.Click += new System.EventHandler(this.btnThresh_Click);
      // 
      // btnSolarize
      // 
      this.btnSolarize.Location = new System.Drawing.Point(137, 315);
      this.btnSolarize.Margin = new System.Windows.Forms.Padding(0);
      this.btnSolarize.Name = "btnSolarize";
      this.btnSolarize.Size = new System.Drawing.Size(68, 23);
      this.btnSolarize.TabIndex = 8;
      this.btnSolarize.Text = "Solarize";
      this.btnSolarize.UseVisualStyleBackColor = true;
      this.btnSolarize.Click += new System.EventHandler(this.btnSolarize_Click);
      // 
      // btnTooth
      // 
      this.btnTooth.Location = new System.Drawing.Point(205, 315);
      this.btnTooth.Margin = new System.Windows.Forms.Padding(0);
      this.btnTooth.Name = "btnTooth";
      this.btnTooth.Size = new System.Drawing.Size(68, 23);
      this.btnTooth.TabIndex = 9;
      this.btnTooth.Text = "Kamm 8";
      this.btnTooth.UseVisualStyleBackColor = true;
      this.btnTooth.Click += new System.EventHandler(this.btnTooth_Click);
      // 
      // btnInvertV
      // 
      this.btnInvertV.Location = new System.Drawing.Point(137, 361);
      this.btnInvertV.Margin = new System.Windows.Forms.Padding(0);
      this.btnInvertV.Name = "btnInvertV";
      this.btnInvertV.Size = new System.Drawing.Size(68, 23);
      this.btnInvertV.TabIndex = 15;
      this.btnInvertV.Text = "Invert. V.";
      this.btnInvertV.UseVisualStyleBackColor = true;
      this.btnInvertV.Click += new System.EventHandler(this.btnInvertV_Click);
      // 
      // TransferFunctionEditor
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.btnThresh);
      this.Controls.Add(this.btnInvertV);
      this.Controls.Add(this.btnSolarize);
      this.Controls.Add(this.btnInvertH);
      this.Controls.Add(this.btnTooth);
      this.Controls.Add(this.btnBrightnesLower);
      this.Controls.Add(this.btnReset);
      this.Controls.Add(this.btnContrastLower);
      this.Controls.Add(this.btnBrightnesHigher);
      this.Controls.Add(this.btnContrastHigher);
      this.Controls.Add(this.btnNoise);
      this.Controls.Add(this.btnSmooth);
      this.Controls.Add(this.scalaInput);
      this.Controls.Add(this.lblOutput);
      this.Controls.Add(this.scalaResult);
      this.Controls.Add(this.lblInput);
      this.Controls.Add(this.scalaOutput);
      this.Controls.Add(this.panelCurve);
      this.MinimumSize = new System.Drawing.Size(278, 312);
      this.Name = "TransferFunctionEditor";
      this.Size = new System.Drawing.Size(278, 392);
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Panel panelCurve;
    private System.Windows.Forms.Panel scalaInput;
    private System.Windows.Forms.Panel scalaOutput;
    private System.Windows.Forms.Label lblInput;
    private System.Windows.Forms.Panel scalaResult;
    private System.Windows.Forms.Label lblOutput;
    private System.Windows.Forms.Button btnSmooth;
    private System.Windows.Forms.Button btnContrastHigher;
    private System.Windows.Forms.Button btnContrastLower;
    private System.Windows.Forms.Button btnReset;
    private System.Windows.Forms.Button btnBrightnesHigher;
    private System.Windows.Forms.Button btnBrightnesLower;
    private System.Windows.Forms.Button btnInvertH;
    private System.Windows.Forms.Button btnNoise;
    private System.Windows.Forms.Button btnThresh;
    private System.Windows.Forms.Button btnSolarize;
    private System.Windows.Forms.Button btnTooth;
    private System.Windows.Forms.Button btnInvertV;
  }
}
