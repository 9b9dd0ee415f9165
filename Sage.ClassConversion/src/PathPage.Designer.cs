namespace Sage.ClassConversion
{
    partial class PathPage
    {
        /// <summary> 
        /// Variable del diseñador requerida.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben eliminar; false en caso contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de componentes

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTitle = new System.Windows.Forms.Label();
            this.installPathPanel = new System.Windows.Forms.Panel();
            this.installPathTextBox = new System.Windows.Forms.TextBox();
            this.installPathButton = new System.Windows.Forms.Button();
            this.installPathLabel = new System.Windows.Forms.Label();
            this.installPathgroupBoxSize = new System.Windows.Forms.GroupBox();
            this.installPathgroupBox = new System.Windows.Forms.GroupBox();
            this.installPathSize = new System.Windows.Forms.Label();
            this.installPathLabel2 = new System.Windows.Forms.Label();
            this.installPathSizeFree = new System.Windows.Forms.Label();
            this.installPathLabel1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.installPathSharedgroupBoxSize = new System.Windows.Forms.GroupBox();
            this.installPathSharedgroupBox = new System.Windows.Forms.GroupBox();
            this.installPathSharedSize = new System.Windows.Forms.Label();
            this.installPathSharedLabel2 = new System.Windows.Forms.Label();
            this.installPathSharedSizeFree = new System.Windows.Forms.Label();
            this.installPathSharedLabel1 = new System.Windows.Forms.Label();
            this.installPathTempgroupBoxSize = new System.Windows.Forms.GroupBox();
            this.installPathTempgroupBox = new System.Windows.Forms.GroupBox();
            this.installPathTempSize = new System.Windows.Forms.Label();
            this.installPathTempLabel2 = new System.Windows.Forms.Label();
            this.installPathTempSizeFree = new System.Windows.Forms.Label();
            this.installPathTempLabel1 = new System.Windows.Forms.Label();
            this.installPathSharedPanel = new System.Windows.Forms.Panel();
            this.installPathSharedTextBox = new System.Windows.Forms.TextBox();
            this.installPathSharedButton = new System.Windows.Forms.Button();
            this.installPathSharedLabel = new System.Windows.Forms.Label();
            this.installPathTempPanel = new System.Windows.Forms.Panel();
            this.installPathTempTextBox = new System.Windows.Forms.TextBox();
            this.installPathTempButton = new System.Windows.Forms.Button();
            this.installPathTempLabel = new System.Windows.Forms.Label();
            this.installPathPanel.SuspendLayout();
            this.installPathgroupBox.SuspendLayout();
            this.installPathSharedgroupBox.SuspendLayout();
            this.installPathTempgroupBox.SuspendLayout();
            this.installPathSharedPanel.SuspendLayout();
            this.installPathTempPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Verdana", 11F);
            this.lblTitle.Location = new System.Drawing.Point(25, 46);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(179, 18);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "¿Dónde desea instalar?";
            // 
            // installPathPanel
            // 
            this.installPathPanel.BackColor = System.Drawing.Color.Transparent;
            this.installPathPanel.Controls.Add(this.installPathTextBox);
            this.installPathPanel.Controls.Add(this.installPathButton);
            this.installPathPanel.Controls.Add(this.installPathLabel);
            this.installPathPanel.Controls.Add(this.installPathgroupBoxSize);
            this.installPathPanel.Controls.Add(this.installPathgroupBox);
            this.installPathPanel.Location = new System.Drawing.Point(28, 67);
            this.installPathPanel.Name = "installPathPanel";
            this.installPathPanel.Size = new System.Drawing.Size(623, 114);
            this.installPathPanel.TabIndex = 1;
            // 
            // installPathTextBox
            // 
            this.installPathTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTextBox.Location = new System.Drawing.Point(152, 25);
            this.installPathTextBox.Name = "installPathTextBox";
            this.installPathTextBox.Size = new System.Drawing.Size(420, 23);
            this.installPathTextBox.TabIndex = 2;
            this.installPathTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.installPathTextBox_Validating);
            // 
            // installPathButton
            // 
            this.installPathButton.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathButton.Location = new System.Drawing.Point(580, 23);
            this.installPathButton.Name = "installPathButton";
            this.installPathButton.Size = new System.Drawing.Size(31, 23);
            this.installPathButton.TabIndex = 3;
            this.installPathButton.Text = "...";
            this.installPathButton.UseVisualStyleBackColor = true;
            this.installPathButton.Click += new System.EventHandler(this.installPathButton_Click);
            // 
            // installPathLabel
            // 
            this.installPathLabel.AutoSize = true;
            this.installPathLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathLabel.Location = new System.Drawing.Point(13, 28);
            this.installPathLabel.Name = "installPathLabel";
            this.installPathLabel.Size = new System.Drawing.Size(74, 16);
            this.installPathLabel.TabIndex = 1;
            this.installPathLabel.Text = "Aplicación";
            // 
            // installPathgroupBoxSize
            // 
            this.installPathgroupBoxSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathgroupBoxSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathgroupBoxSize.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathgroupBoxSize.Location = new System.Drawing.Point(202, 28);
            this.installPathgroupBoxSize.Name = "installPathgroupBoxSize";
            this.installPathgroupBoxSize.Size = new System.Drawing.Size(348, 31);
            this.installPathgroupBoxSize.TabIndex = 3;
            this.installPathgroupBoxSize.TabStop = false;
            this.toolTip.SetToolTip(this.installPathgroupBoxSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathgroupBoxSize.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathgroupBox
            // 
            this.installPathgroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathgroupBox.Controls.Add(this.installPathSize);
            this.installPathgroupBox.Controls.Add(this.installPathLabel2);
            this.installPathgroupBox.Controls.Add(this.installPathSizeFree);
            this.installPathgroupBox.Controls.Add(this.installPathLabel1);
            this.installPathgroupBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathgroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathgroupBox.Location = new System.Drawing.Point(202, 38);
            this.installPathgroupBox.Name = "installPathgroupBox";
            this.installPathgroupBox.Size = new System.Drawing.Size(348, 34);
            this.installPathgroupBox.TabIndex = 4;
            this.installPathgroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.installPathgroupBox, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathgroupBox.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSize
            // 
            this.installPathSize.AutoSize = true;
            this.installPathSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSize.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSize.Location = new System.Drawing.Point(294, 12);
            this.installPathSize.Name = "installPathSize";
            this.installPathSize.Size = new System.Drawing.Size(51, 16);
            this.installPathSize.TabIndex = 3;
            this.installPathSize.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSize.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathLabel2
            // 
            this.installPathLabel2.AutoSize = true;
            this.installPathLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathLabel2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathLabel2.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathLabel2.Location = new System.Drawing.Point(217, 12);
            this.installPathLabel2.Name = "installPathLabel2";
            this.installPathLabel2.Size = new System.Drawing.Size(72, 16);
            this.installPathLabel2.TabIndex = 2;
            this.installPathLabel2.Text = "Requerido";
            this.toolTip.SetToolTip(this.installPathLabel2, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathLabel2.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSizeFree
            // 
            this.installPathSizeFree.AutoSize = true;
            this.installPathSizeFree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSizeFree.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSizeFree.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSizeFree.ForeColor = System.Drawing.Color.Green;
            this.installPathSizeFree.Location = new System.Drawing.Point(141, 12);
            this.installPathSizeFree.Name = "installPathSizeFree";
            this.installPathSizeFree.Size = new System.Drawing.Size(51, 16);
            this.installPathSizeFree.TabIndex = 1;
            this.installPathSizeFree.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathSizeFree, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSizeFree.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathLabel1
            // 
            this.installPathLabel1.AutoSize = true;
            this.installPathLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathLabel1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathLabel1.Location = new System.Drawing.Point(8, 12);
            this.installPathLabel1.Name = "installPathLabel1";
            this.installPathLabel1.Size = new System.Drawing.Size(127, 16);
            this.installPathLabel1.TabIndex = 0;
            this.installPathLabel1.Text = "Espacio disponible";
            this.toolTip.SetToolTip(this.installPathLabel1, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathLabel1.MouseCaptureChanged += new System.EventHandler(this.installPathgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedgroupBoxSize
            // 
            this.installPathSharedgroupBoxSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedgroupBoxSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedgroupBoxSize.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathSharedgroupBoxSize.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.installPathSharedgroupBoxSize.Location = new System.Drawing.Point(202, 28);
            this.installPathSharedgroupBoxSize.Name = "installPathSharedgroupBoxSize";
            this.installPathSharedgroupBoxSize.Size = new System.Drawing.Size(348, 31);
            this.installPathSharedgroupBoxSize.TabIndex = 2;
            this.installPathSharedgroupBoxSize.TabStop = false;
            this.toolTip.SetToolTip(this.installPathSharedgroupBoxSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedgroupBoxSize.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedgroupBox
            // 
            this.installPathSharedgroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedgroupBox.Controls.Add(this.installPathSharedSize);
            this.installPathSharedgroupBox.Controls.Add(this.installPathSharedLabel2);
            this.installPathSharedgroupBox.Controls.Add(this.installPathSharedSizeFree);
            this.installPathSharedgroupBox.Controls.Add(this.installPathSharedLabel1);
            this.installPathSharedgroupBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedgroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathSharedgroupBox.Location = new System.Drawing.Point(202, 38);
            this.installPathSharedgroupBox.Name = "installPathSharedgroupBox";
            this.installPathSharedgroupBox.Size = new System.Drawing.Size(348, 34);
            this.installPathSharedgroupBox.TabIndex = 8;
            this.installPathSharedgroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.installPathSharedgroupBox, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedgroupBox.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedSize
            // 
            this.installPathSharedSize.AutoSize = true;
            this.installPathSharedSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedSize.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedSize.Location = new System.Drawing.Point(294, 12);
            this.installPathSharedSize.Name = "installPathSharedSize";
            this.installPathSharedSize.Size = new System.Drawing.Size(51, 16);
            this.installPathSharedSize.TabIndex = 22;
            this.installPathSharedSize.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathSharedSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedSize.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedLabel2
            // 
            this.installPathSharedLabel2.AutoSize = true;
            this.installPathSharedLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedLabel2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedLabel2.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedLabel2.Location = new System.Drawing.Point(217, 12);
            this.installPathSharedLabel2.Name = "installPathSharedLabel2";
            this.installPathSharedLabel2.Size = new System.Drawing.Size(72, 16);
            this.installPathSharedLabel2.TabIndex = 20;
            this.installPathSharedLabel2.Text = "Requerido";
            this.toolTip.SetToolTip(this.installPathSharedLabel2, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedLabel2.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedSizeFree
            // 
            this.installPathSharedSizeFree.AutoSize = true;
            this.installPathSharedSizeFree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedSizeFree.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedSizeFree.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedSizeFree.ForeColor = System.Drawing.Color.Green;
            this.installPathSharedSizeFree.Location = new System.Drawing.Point(141, 12);
            this.installPathSharedSizeFree.Name = "installPathSharedSizeFree";
            this.installPathSharedSizeFree.Size = new System.Drawing.Size(51, 16);
            this.installPathSharedSizeFree.TabIndex = 21;
            this.installPathSharedSizeFree.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathSharedSizeFree, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedSizeFree.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedLabel1
            // 
            this.installPathSharedLabel1.AutoSize = true;
            this.installPathSharedLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathSharedLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathSharedLabel1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedLabel1.Location = new System.Drawing.Point(8, 12);
            this.installPathSharedLabel1.Name = "installPathSharedLabel1";
            this.installPathSharedLabel1.Size = new System.Drawing.Size(127, 16);
            this.installPathSharedLabel1.TabIndex = 19;
            this.installPathSharedLabel1.Text = "Espacio disponible";
            this.toolTip.SetToolTip(this.installPathSharedLabel1, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathSharedLabel1.MouseCaptureChanged += new System.EventHandler(this.installPathSharedgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempgroupBoxSize
            // 
            this.installPathTempgroupBoxSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempgroupBoxSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempgroupBoxSize.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathTempgroupBoxSize.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.installPathTempgroupBoxSize.Location = new System.Drawing.Point(202, 28);
            this.installPathTempgroupBoxSize.Name = "installPathTempgroupBoxSize";
            this.installPathTempgroupBoxSize.Size = new System.Drawing.Size(348, 31);
            this.installPathTempgroupBoxSize.TabIndex = 2;
            this.installPathTempgroupBoxSize.TabStop = false;
            this.toolTip.SetToolTip(this.installPathTempgroupBoxSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempgroupBoxSize.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempgroupBox
            // 
            this.installPathTempgroupBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempgroupBox.Controls.Add(this.installPathTempSize);
            this.installPathTempgroupBox.Controls.Add(this.installPathTempLabel2);
            this.installPathTempgroupBox.Controls.Add(this.installPathTempSizeFree);
            this.installPathTempgroupBox.Controls.Add(this.installPathTempLabel1);
            this.installPathTempgroupBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempgroupBox.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.installPathTempgroupBox.Location = new System.Drawing.Point(202, 38);
            this.installPathTempgroupBox.Name = "installPathTempgroupBox";
            this.installPathTempgroupBox.Size = new System.Drawing.Size(348, 34);
            this.installPathTempgroupBox.TabIndex = 12;
            this.installPathTempgroupBox.TabStop = false;
            this.toolTip.SetToolTip(this.installPathTempgroupBox, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempgroupBox.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempSize
            // 
            this.installPathTempSize.AutoSize = true;
            this.installPathTempSize.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempSize.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempSize.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempSize.Location = new System.Drawing.Point(294, 12);
            this.installPathTempSize.Name = "installPathTempSize";
            this.installPathTempSize.Size = new System.Drawing.Size(51, 16);
            this.installPathTempSize.TabIndex = 22;
            this.installPathTempSize.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathTempSize, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempSize.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempLabel2
            // 
            this.installPathTempLabel2.AutoSize = true;
            this.installPathTempLabel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempLabel2.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempLabel2.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempLabel2.Location = new System.Drawing.Point(217, 12);
            this.installPathTempLabel2.Name = "installPathTempLabel2";
            this.installPathTempLabel2.Size = new System.Drawing.Size(72, 16);
            this.installPathTempLabel2.TabIndex = 20;
            this.installPathTempLabel2.Text = "Requerido";
            this.toolTip.SetToolTip(this.installPathTempLabel2, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempLabel2.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempSizeFree
            // 
            this.installPathTempSizeFree.AutoSize = true;
            this.installPathTempSizeFree.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempSizeFree.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempSizeFree.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempSizeFree.ForeColor = System.Drawing.Color.Green;
            this.installPathTempSizeFree.Location = new System.Drawing.Point(141, 12);
            this.installPathTempSizeFree.Name = "installPathTempSizeFree";
            this.installPathTempSizeFree.Size = new System.Drawing.Size(51, 16);
            this.installPathTempSizeFree.TabIndex = 21;
            this.installPathTempSizeFree.Text = "xxx GB";
            this.toolTip.SetToolTip(this.installPathTempSizeFree, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempSizeFree.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathTempLabel1
            // 
            this.installPathTempLabel1.AutoSize = true;
            this.installPathTempLabel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.installPathTempLabel1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.installPathTempLabel1.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempLabel1.Location = new System.Drawing.Point(8, 12);
            this.installPathTempLabel1.Name = "installPathTempLabel1";
            this.installPathTempLabel1.Size = new System.Drawing.Size(127, 16);
            this.installPathTempLabel1.TabIndex = 19;
            this.installPathTempLabel1.Text = "Espacio disponible";
            this.toolTip.SetToolTip(this.installPathTempLabel1, "Información del espacio libre de la ubicación \r\ninformada y del requerido por la " +
                    "instalación");
            this.installPathTempLabel1.MouseCaptureChanged += new System.EventHandler(this.installPathTempgroupBoxSize_MouseCaptureChanged);
            // 
            // installPathSharedPanel
            // 
            this.installPathSharedPanel.BackColor = System.Drawing.Color.Transparent;
            this.installPathSharedPanel.Controls.Add(this.installPathSharedTextBox);
            this.installPathSharedPanel.Controls.Add(this.installPathSharedButton);
            this.installPathSharedPanel.Controls.Add(this.installPathSharedLabel);
            this.installPathSharedPanel.Controls.Add(this.installPathSharedgroupBoxSize);
            this.installPathSharedPanel.Controls.Add(this.installPathSharedgroupBox);
            this.installPathSharedPanel.Location = new System.Drawing.Point(28, 187);
            this.installPathSharedPanel.Name = "installPathSharedPanel";
            this.installPathSharedPanel.Size = new System.Drawing.Size(623, 114);
            this.installPathSharedPanel.TabIndex = 4;
            // 
            // installPathSharedTextBox
            // 
            this.installPathSharedTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedTextBox.Location = new System.Drawing.Point(152, 25);
            this.installPathSharedTextBox.Name = "installPathSharedTextBox";
            this.installPathSharedTextBox.Size = new System.Drawing.Size(420, 23);
            this.installPathSharedTextBox.TabIndex = 6;
            this.installPathSharedTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.installPathSharedTextBox_Validating);
            // 
            // installPathSharedButton
            // 
            this.installPathSharedButton.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedButton.Location = new System.Drawing.Point(580, 23);
            this.installPathSharedButton.Name = "installPathSharedButton";
            this.installPathSharedButton.Size = new System.Drawing.Size(31, 23);
            this.installPathSharedButton.TabIndex = 7;
            this.installPathSharedButton.Text = "...";
            this.installPathSharedButton.UseVisualStyleBackColor = true;
            this.installPathSharedButton.Click += new System.EventHandler(this.installPathSharedButton_Click);
            // 
            // installPathSharedLabel
            // 
            this.installPathSharedLabel.AutoSize = true;
            this.installPathSharedLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathSharedLabel.Location = new System.Drawing.Point(13, 28);
            this.installPathSharedLabel.Name = "installPathSharedLabel";
            this.installPathSharedLabel.Size = new System.Drawing.Size(131, 16);
            this.installPathSharedLabel.TabIndex = 5;
            this.installPathSharedLabel.Text = "Datos compartidos";
            // 
            // installPathTempPanel
            // 
            this.installPathTempPanel.BackColor = System.Drawing.Color.Transparent;
            this.installPathTempPanel.Controls.Add(this.installPathTempTextBox);
            this.installPathTempPanel.Controls.Add(this.installPathTempButton);
            this.installPathTempPanel.Controls.Add(this.installPathTempLabel);
            this.installPathTempPanel.Controls.Add(this.installPathTempgroupBoxSize);
            this.installPathTempPanel.Controls.Add(this.installPathTempgroupBox);
            this.installPathTempPanel.Location = new System.Drawing.Point(28, 307);
            this.installPathTempPanel.Name = "installPathTempPanel";
            this.installPathTempPanel.Size = new System.Drawing.Size(623, 114);
            this.installPathTempPanel.TabIndex = 5;
            // 
            // installPathTempTextBox
            // 
            this.installPathTempTextBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempTextBox.Location = new System.Drawing.Point(152, 25);
            this.installPathTempTextBox.Name = "installPathTempTextBox";
            this.installPathTempTextBox.Size = new System.Drawing.Size(420, 23);
            this.installPathTempTextBox.TabIndex = 10;
            this.installPathTempTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.installPathTempTextBox_Validating);
            // 
            // installPathTempButton
            // 
            this.installPathTempButton.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempButton.Location = new System.Drawing.Point(580, 23);
            this.installPathTempButton.Name = "installPathTempButton";
            this.installPathTempButton.Size = new System.Drawing.Size(31, 23);
            this.installPathTempButton.TabIndex = 11;
            this.installPathTempButton.Text = "...";
            this.installPathTempButton.UseVisualStyleBackColor = true;
            this.installPathTempButton.Click += new System.EventHandler(this.installPathTempButton_Click);
            // 
            // toolTip
            // 
            this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.toolTip_Popup);
            // 
            // installPathTempLabel
            // 
            this.installPathTempLabel.AutoSize = true;
            this.installPathTempLabel.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.installPathTempLabel.Location = new System.Drawing.Point(13, 28);
            this.installPathTempLabel.Name = "installPathTempLabel";
            this.installPathTempLabel.Size = new System.Drawing.Size(83, 16);
            this.installPathTempLabel.TabIndex = 9;
            this.installPathTempLabel.Text = "Temporales";
            // 
            // PathPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.installPathPanel);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.installPathSharedPanel);
            this.Controls.Add(this.installPathTempPanel);
            this.Name = "PathPage";
            this.WizardBack += new Sage.UI.WizardPageEventHandler(this.InstallPathPage_WizardBack);
            this.SetActive += new System.ComponentModel.CancelEventHandler(this.InstallPathPage_SetActive);
            this.WizardNext += new Sage.UI.WizardPageEventHandler(this.InstallPathPage_WizardNext);
            this.installPathPanel.ResumeLayout(false);
            this.installPathPanel.PerformLayout();
            this.installPathgroupBox.ResumeLayout(false);
            this.installPathgroupBox.PerformLayout();
            this.installPathSharedgroupBox.ResumeLayout(false);
            this.installPathSharedgroupBox.PerformLayout();
            this.installPathTempgroupBox.ResumeLayout(false);
            this.installPathTempgroupBox.PerformLayout();
            this.installPathSharedPanel.ResumeLayout(false);
            this.installPathSharedPanel.PerformLayout();
            this.installPathTempPanel.ResumeLayout(false);
            this.installPathTempPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel installPathPanel;
        private System.Windows.Forms.TextBox installPathTextBox;
        private System.Windows.Forms.Button installPathButton;
        private System.Windows.Forms.Label installPathLabel;
        private System.Windows.Forms.GroupBox installPathgroupBox;
        private System.Windows.Forms.Label installPathSize;
        private System.Windows.Forms.Label installPathLabel1;
        private System.Windows.Forms.Label installPathLabel2;
        private System.Windows.Forms.Label installPathSizeFree;
        private System.Windows.Forms.GroupBox installPathgroupBoxSize;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Panel installPathSharedPanel;
        private System.Windows.Forms.TextBox installPathSharedTextBox;
        private System.Windows.Forms.Button installPathSharedButton;
        private System.Windows.Forms.Label installPathSharedLabel;
        private System.Windows.Forms.GroupBox installPathSharedgroupBoxSize;
        private System.Windows.Forms.GroupBox installPathSharedgroupBox;
        private System.Windows.Forms.Label installPathSharedSize;
        private System.Windows.Forms.Label installPathSharedLabel2;
        private System.Windows.Forms.Label installPathSharedSizeFree;
        private System.Windows.Forms.Label installPathSharedLabel1;
        private System.Windows.Forms.Panel installPathTempPanel;
        private System.Windows.Forms.TextBox installPathTempTextBox;
        private System.Windows.Forms.Button installPathTempButton;
        private System.Windows.Forms.Label installPathTempLabel;
        private System.Windows.Forms.GroupBox installPathTempgroupBoxSize;
        private System.Windows.Forms.GroupBox installPathTempgroupBox;
        private System.Windows.Forms.Label installPathTempSize;
        private System.Windows.Forms.Label installPathTempLabel2;
        private System.Windows.Forms.Label installPathTempSizeFree;
        private System.Windows.Forms.Label installPathTempLabel1;
    }
}
