/*
 * Shows a borderless about dialog that fills its labels from product details and from product-info
 * and licensing services found through a DesignSite, then paints bitmap tiles behind its controls.
 * The constructor lays out the controls, fills the text, loads four bitmaps and resizes the window
 * so panelMain sits just under the header image. The paint handlers draw the bitmaps, and Dispose2
 * releases them. The serial and version labels share the mouse handlers, which highlight a label
 * on hover and copy its text to the clipboard on click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DravoTec.Designer.Gauge;

internal partial class AboutBox : FormBase
{
    /// <summary>
    /// Its height sets both where panelMain starts and how much taller the client area grows; its
    /// width is where the horizontal strip starts.
    /// </summary>
    private readonly Bitmap headerBackground;
    private readonly Bitmap horizontalRepeater;
    private readonly Bitmap verticalRepeater;
    private readonly Bitmap tileImage;

    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.Label labelVersion;
    private System.Windows.Forms.Label labelCopyright;
    private System.Windows.Forms.Label labelTrademark;
    private System.Windows.Forms.Label labelSerialNumber;
    private System.Windows.Forms.Label labeUserlNameHeader;
    private System.Windows.Forms.Label labelCompanyHeader;
    private System.Windows.Forms.Label labelHeader;
    private System.Windows.Forms.Label labelVersionHeader;
    private System.Windows.Forms.Label labelCompany;
    private System.Windows.Forms.Label labelUserName;
    private System.Windows.Forms.Label labelSerialNumberHeader;
    private System.Windows.Forms.LinkLabel linkLabelClose;
    private System.Windows.Forms.ToolTip toolTipHandler;
    private System.Windows.Forms.Label labelMessage;
    private System.Windows.Forms.Panel panelInfo;
    private System.Windows.Forms.Label labelExpiration;
    private System.Windows.Forms.Panel panelMain;

    public AboutBox(object serviceProvider)
    {
        // Required designer variable.
        this.components = null;

        //
        // Required For Windows Form Designer support
        //
        InitializeComponent();

        // Paints through an off-screen buffer, so the many tile draws don't flicker on screen.
        SetStyle(ControlStyles.DoubleBuffer, true);

        // Takes either a ready DesignSite or any provider, which gets wrapped in a new DesignSite.
        DesignSite container = serviceProvider as DesignSite;
        if (container == null)
            container = new DesignSite(serviceProvider);

        ////////////////////////////////////
        InitializeContent(container);
        ////////////////////////////////////

        // load images
        this.headerBackground = GaugeDesignerHelpers.LoadImageResource("AboutHeader");
        this.horizontalRepeater = GaugeDesignerHelpers.LoadImageResource("AboutHorizontalRepeater");
        this.verticalRepeater = GaugeDesignerHelpers.LoadImageResource("AboutVerticalRepeater");
        this.tileImage = GaugeDesignerHelpers.LoadImageResource("AboutTile");

        //////////////////////////////////////////////
        BackColor = Color.FromArgb(235, 241, 254);
        ForeColor = Color.FromArgb(86, 108, 146);
        Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        // Turns off auto scaling so the pixel layout stays matched to the bitmap sizes used below.
        AutoScaleMode = AutoScaleMode.None;
        //////////////////////////////////////////////

        ClientSize = new Size(ClientSize.Width, panelMain.Height + headerBackground.Height);
        panelMain.Location = new Point(0, headerBackground.Height);
        panelMain.Size = new Size(ClientSize.Width, panelMain.Height);
    }

    protected override void Dispose2(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        // The bitmaps are disposed whatever the value of disposing is, after the components
        // container.
        headerBackground.Dispose();
        horizontalRepeater.Dispose();
        verticalRepeater.Dispose();
        tileImage.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeContent(DesignSite serviceContainer)
    {
        ProductInfo product = new ProductInfo(serviceContainer.GetServiceProvider());
        // Both services must be registered. A null result makes the property reads below throw.
        DravoTec.Designer.Gauge.Services.IProductInfoService productInfoService = (DravoTec.Designer.Gauge.Services.IProductInfoService)serviceContainer.GetService(typeof(DravoTec.Designer.Gauge.Services.IProductInfoService));

        // version info
        labelVersion.Text = product.ProductFullName;

        // trademarks / copyright
        labelTrademark.Text = product.ProductTrademark;
        labelCopyright.Text = product.ProductCopyright;

        // user
        labelCompany.Text = productInfoService.Company;
        labelUserName.Text = productInfoService.UserName;

        DravoTec.Designer.Gauge.Services.ILicensingService licensingService = (DravoTec.Designer.Gauge.Services.ILicensingService)serviceContainer.GetService(typeof(DravoTec.Designer.Gauge.Services.ILicensingService));

        // When no license can be read, the serial label keeps its designer text "SN" and the
        // message and expiry labels stay hidden.
        if (licensingService.CanRetrieveLicense)
        {
            //serial #
            labelSerialNumber.Text = licensingService.Serial;

            if (licensingService.Message != null)
            {
                //trial message
                labelMessage.Visible = true;
                labelMessage.Text = licensingService.Message;
            }

            if (licensingService.Trial != false)
            {
                labelExpiration.Visible = true;

                // The value is negated for expired licenses, so a DaysRemaining of -3 reads
                // "Expired 3 days ago".
                if (licensingService.Expired)
                    labelExpiration.Text = string.Format("Expired {0} days ago", -licensingService.DaysRemaining);
                else
                    labelExpiration.Text = string.Format("{0} days remaining", licensingService.DaysRemaining);
            }
        }
    }

    private void panelMain_Paint(object sender, PaintEventArgs e)
    {
        // Tiles start at the panel origin, and the last row and column may overhang the edge and
        // be clipped.
        for (int x = 0; x < panelMain.ClientSize.Width; x += tileImage.Width)
        {
            // Both loops step by tileImage's size, so tiles cover panelMain edge to edge; a
            // zero-size image would never advance the loop.
            for (int y = 0; y < panelMain.ClientSize.Height; y += tileImage.Height)
            {
                e.Graphics.DrawImage(tileImage,
                    new RectangleF(new PointF(x, y), tileImage.Size));
            }
        }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        // The base call fills BackColor first, so the images are drawn on top of it.
        base.OnPaintBackground(e);

        e.Graphics.DrawImage(headerBackground, new RectangleF(Point.Empty, headerBackground.Size));
        // Continues right of the header across the top strip. With a 300-wide header, a 10-wide
        // repeater and a 422-wide client, it draws at 300, 310 and so on up to 420.
        for (int offset = headerBackground.Width; offset < ClientSize.Width; offset += horizontalRepeater.Width)
            e.Graphics.DrawImage(horizontalRepeater, new RectangleF(new Point(offset, 0), horizontalRepeater.Size));
    }

    private void linkLabelClose_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Close();
    }

    private void OnLabelMouseEnter(object sender, EventArgs e)
    {
        // sender is whichever label raised the event, so one handler serves both hover-enabled
        // labels.
        Control label = (Control)sender;
        label.BackColor = SystemColors.Highlight;
        label.ForeColor = SystemColors.HighlightText;
    }

    private void OnLabelMouseLeave(object sender, EventArgs e)
    {
        Control label = (Control)sender;
        label.BackColor = Color.Transparent;
        // Restores the form's ForeColor, which the labels use by default.
        label.ForeColor = ForeColor;
    }

    private void OnLabelClicked(object sender, EventArgs e)
    {
        Control label = (Control)sender;

        // Passing true keeps the copied text on the clipboard after the application exits.
        Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, label.Text), true);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.labelTrademark = new System.Windows.Forms.Label();
        this.labelCopyright = new System.Windows.Forms.Label();
        this.labelSerialNumberHeader = new System.Windows.Forms.Label();
        this.labeUserlNameHeader = new System.Windows.Forms.Label();
        this.labelCompanyHeader = new System.Windows.Forms.Label();
        this.labelHeader = new System.Windows.Forms.Label();
        this.labelVersionHeader = new System.Windows.Forms.Label();
        this.labelCompany = new System.Windows.Forms.Label();
        this.labelUserName = new System.Windows.Forms.Label();
        this.labelSerialNumber = new System.Windows.Forms.Label();
        this.linkLabelClose = new System.Windows.Forms.LinkLabel();
        this.labelVersion = new System.Windows.Forms.Label();
        this.toolTipHandler = new System.Windows.Forms.ToolTip(this.components);
        this.labelMessage = new System.Windows.Forms.Label();
        this.panelInfo = new System.Windows.Forms.Panel();
        this.labelExpiration = new System.Windows.Forms.Label();
        this.panelMain = new System.Windows.Forms.Panel();
        this.panelInfo.SuspendLayout();
        this.panelMain.SuspendLayout();
        this.SuspendLayout();
        //
        // labelTrademark
        //
        this.labelTrademark.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.labelTrademark.AutoSize = true;
        this.labelTrademark.BackColor = System.Drawing.Color.Transparent;
        this.labelTrademark.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelTrademark.Location = new System.Drawing.Point(17, 151);
        this.labelTrademark.Name = "labelTrademark";
        this.labelTrademark.Size = new System.Drawing.Size(50, 11);
        this.labelTrademark.TabIndex = 5;
        this.labelTrademark.Text = "Trademark";
        //
        // labelCopyright
        //
        this.labelCopyright.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
        this.labelCopyright.AutoSize = true;
        this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
        this.labelCopyright.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelCopyright.Location = new System.Drawing.Point(17, 134);
        this.labelCopyright.Name = "labelCopyright";
        this.labelCopyright.Size = new System.Drawing.Size(46, 11);
        this.labelCopyright.TabIndex = 6;
        this.labelCopyright.Text = "Copyright";
        //
        // labelSerialNumberHeader
        //
        this.labelSerialNumberHeader.BackColor = System.Drawing.Color.Transparent;
        this.labelSerialNumberHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelSerialNumberHeader.Location = new System.Drawing.Point(3, 66);
        this.labelSerialNumberHeader.Name = "labelSerialNumberHeader";
        this.labelSerialNumberHeader.Size = new System.Drawing.Size(74, 13);
        this.labelSerialNumberHeader.TabIndex = 3;
        this.labelSerialNumberHeader.Text = "Serial #:";
        this.labelSerialNumberHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
        //
        // labeUserlNameHeader
        //
        this.labeUserlNameHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labeUserlNameHeader.Location = new System.Drawing.Point(3, 9);
        this.labeUserlNameHeader.Name = "labeUserlNameHeader";
        this.labeUserlNameHeader.Size = new System.Drawing.Size(74, 13);
        this.labeUserlNameHeader.TabIndex = 12;
        this.labeUserlNameHeader.Text = "Name:";
        this.labeUserlNameHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
        //
        // labelCompanyHeader
        //
        this.labelCompanyHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelCompanyHeader.Location = new System.Drawing.Point(3, 28);
        this.labelCompanyHeader.Name = "labelCompanyHeader";
        this.labelCompanyHeader.Size = new System.Drawing.Size(74, 13);
        this.labelCompanyHeader.TabIndex = 13;
        this.labelCompanyHeader.Text = "Company:";
        this.labelCompanyHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
        //
        // labelHeader
        //
        this.labelHeader.AutoSize = true;
        this.labelHeader.BackColor = System.Drawing.Color.Transparent;
        this.labelHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelHeader.Location = new System.Drawing.Point(35, 5);
        this.labelHeader.Name = "labelHeader";
        this.labelHeader.Size = new System.Drawing.Size(156, 13);
        this.labelHeader.TabIndex = 17;
        this.labelHeader.Text = "This product is licensed to:";
        //
        // labelVersionHeader
        //
        this.labelVersionHeader.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelVersionHeader.Location = new System.Drawing.Point(3, 47);
        this.labelVersionHeader.Name = "labelVersionHeader";
        this.labelVersionHeader.Size = new System.Drawing.Size(74, 13);
        this.labelVersionHeader.TabIndex = 18;
        this.labelVersionHeader.Text = "Version:";
        this.labelVersionHeader.TextAlign = System.Drawing.ContentAlignment.TopRight;
        //
        // labelCompany
        //
        this.labelCompany.AutoSize = true;
        this.labelCompany.BackColor = System.Drawing.Color.Transparent;
        this.labelCompany.Location = new System.Drawing.Point(93, 28);
        this.labelCompany.Name = "labelCompany";
        this.labelCompany.Size = new System.Drawing.Size(52, 13);
        this.labelCompany.TabIndex = 11;
        this.labelCompany.Text = "Company";
        //
        // labelUserName
        //
        this.labelUserName.AutoSize = true;
        this.labelUserName.BackColor = System.Drawing.Color.Transparent;
        this.labelUserName.Location = new System.Drawing.Point(93, 9);
        this.labelUserName.Name = "labelUserName";
        this.labelUserName.Size = new System.Drawing.Size(56, 13);
        this.labelUserName.TabIndex = 10;
        this.labelUserName.Text = "UserName";
        //
        // labelSerialNumber
        //
        this.labelSerialNumber.AutoSize = true;
        this.labelSerialNumber.BackColor = System.Drawing.Color.Transparent;
        this.labelSerialNumber.Location = new System.Drawing.Point(93, 66);
        this.labelSerialNumber.Name = "labelSerialNumber";
        this.labelSerialNumber.Size = new System.Drawing.Size(20, 13);
        this.labelSerialNumber.TabIndex = 4;
        this.labelSerialNumber.Text = "SN";
        this.toolTipHandler.SetToolTip(this.labelSerialNumber, "Click to Copy");
        this.labelSerialNumber.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
        this.labelSerialNumber.Click += new System.EventHandler(this.OnLabelClicked);
        this.labelSerialNumber.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
        //
        // linkLabelClose
        //
        this.linkLabelClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        this.linkLabelClose.AutoSize = true;
        this.linkLabelClose.BackColor = System.Drawing.Color.Transparent;
        this.linkLabelClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.linkLabelClose.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
        this.linkLabelClose.LinkColor = System.Drawing.Color.FromArgb(86, 108, 146);
        this.linkLabelClose.Location = new System.Drawing.Point(314, 159);
        this.linkLabelClose.Name = "linkLabelClose";
        this.linkLabelClose.Size = new System.Drawing.Size(84, 13);
        this.linkLabelClose.TabIndex = 14;
        this.linkLabelClose.TabStop = true;
        this.linkLabelClose.Text = "Close Window";
        this.linkLabelClose.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelClose_LinkClicked);
        //
        // labelVersion
        //
        this.labelVersion.AutoSize = true;
        this.labelVersion.BackColor = System.Drawing.Color.Transparent;
        this.labelVersion.Location = new System.Drawing.Point(93, 47);
        this.labelVersion.Name = "labelVersion";
        this.labelVersion.Size = new System.Drawing.Size(42, 13);
        this.labelVersion.TabIndex = 2;
        this.labelVersion.Text = "Version";
        this.toolTipHandler.SetToolTip(this.labelVersion, "Click to Copy");
        this.labelVersion.MouseLeave += new System.EventHandler(this.OnLabelMouseLeave);
        this.labelVersion.Click += new System.EventHandler(this.OnLabelClicked);
        this.labelVersion.MouseEnter += new System.EventHandler(this.OnLabelMouseEnter);
        //
        // labelMessage
        //
        this.labelMessage.AutoSize = true;
        this.labelMessage.BackColor = System.Drawing.Color.Transparent;
        this.labelMessage.ForeColor = System.Drawing.Color.DarkRed;
        this.labelMessage.Location = new System.Drawing.Point(16, 114);
        this.labelMessage.Name = "labelMessage";
        this.labelMessage.Size = new System.Drawing.Size(65, 13);
        this.labelMessage.TabIndex = 15;
        this.labelMessage.Text = "Trial Version";
        this.labelMessage.Visible = false;
        //
        // panelInfo
        //
        this.panelInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.panelInfo.BackColor = System.Drawing.Color.FromArgb(245, 248, 254);
        this.panelInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panelInfo.Controls.Add(this.labelVersionHeader);
        this.panelInfo.Controls.Add(this.labelCompanyHeader);
        this.panelInfo.Controls.Add(this.labeUserlNameHeader);
        this.panelInfo.Controls.Add(this.labelUserName);
        this.panelInfo.Controls.Add(this.labelCompany);
        this.panelInfo.Controls.Add(this.labelSerialNumberHeader);
        this.panelInfo.Controls.Add(this.labelSerialNumber);
        this.panelInfo.Controls.Add(this.labelVersion);
        this.panelInfo.Location = new System.Drawing.Point(12, 21);
        this.panelInfo.Name = "panelInfo";
        this.panelInfo.Size = new System.Drawing.Size(395, 87);
        this.panelInfo.TabIndex = 16;
        //
        // labelExpiration
        //
        this.labelExpiration.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.labelExpiration.BackColor = System.Drawing.Color.Transparent;
        this.labelExpiration.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelExpiration.ForeColor = System.Drawing.Color.DarkRed;
        this.labelExpiration.Location = new System.Drawing.Point(166, 114);
        this.labelExpiration.Name = "labelExpiration";
        this.labelExpiration.Size = new System.Drawing.Size(232, 13);
        this.labelExpiration.TabIndex = 18;
        this.labelExpiration.Text = "Expiration";
        this.labelExpiration.TextAlign = System.Drawing.ContentAlignment.TopRight;
        this.labelExpiration.Visible = false;
        //
        // panelMain
        //
        this.panelMain.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.panelMain.Controls.Add(this.labelMessage);
        this.panelMain.Controls.Add(this.panelInfo);
        this.panelMain.Controls.Add(this.labelHeader);
        this.panelMain.Controls.Add(this.labelExpiration);
        this.panelMain.Controls.Add(this.labelCopyright);
        this.panelMain.Controls.Add(this.labelTrademark);
        this.panelMain.Controls.Add(this.linkLabelClose);
        this.panelMain.Location = new System.Drawing.Point(0, 19);
        this.panelMain.Name = "panelMain";
        this.panelMain.Size = new System.Drawing.Size(421, 200);
        this.panelMain.TabIndex = 19;
        this.panelMain.Paint += new System.Windows.Forms.PaintEventHandler(this.panelMain_Paint);
        //
        // AboutBox
        //
        this.BackColor = System.Drawing.Color.FromArgb(235, 241, 254);
        this.ClientSize = new System.Drawing.Size(422, 211);
        this.Controls.Add(this.panelMain);
        this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.ForeColor = System.Drawing.Color.FromArgb(86, 108, 146);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AboutBox";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.panelInfo.ResumeLayout(false);
        this.panelInfo.PerformLayout();
        this.panelMain.ResumeLayout(false);
        this.panelMain.PerformLayout();
        this.ResumeLayout(false);
    }
}
