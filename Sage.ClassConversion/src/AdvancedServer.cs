/*
 * A dialog for editing the list of server and database records held in Setup.DataList, shown in a
 * grid. On Load the records are copied into the static "Servers" table, which the grid is bound
 * to. The ".." button cells open one shared floating combo box, filled with server names from
 * Tools.GetServers or with catalog names from Tools.GetCatalogs. Validation handlers keep catalog
 * names unique, copy the sage password across rows that share a server, and set the newdatabase
 * flag. Accept rebuilds Setup.DataList from the table, cancel leaves it as it was, and every close
 * path tears the table down through DisposeGrid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Sage.ClassConversion
{
    /// <summary>
    /// Permite especificar informacion de un servidor externo.
    /// </summary>
    public class AdvancedServer : Form
    {
        /// <summary>
        /// Variables privadas
        /// </summary>
        #region private properties
        private static DataSet sData = new DataSet();
        /// <summary>
        /// Catalog names for the server most recently queried by LoadCatalogs, used as the combo
        /// box's data source when a catalog button is clicked.
        /// </summary>
        private static List<string> _listDataBases = new List<string>();
        /// <summary>
        /// Server names shown by the server button. DisposeGrid does not clear this list, so the
        /// names gathered in one opening of the dialog are still there the next time it opens.
        /// </summary>
        private static List<string> _listServers = new List<string>();
        /// <summary>
        /// The server whose catalogs are in _listDataBases. LoadCatalogs skips the query when a
        /// row's source matches this value without regard to case, so setting it to "" forces the
        /// next query.
        /// </summary>
        private static string _currentServer;
        /// <summary>
        /// Makes AddServers query for servers only once until DisposeGrid resets the flag.
        /// </summary>
        private static bool bAddServers = false;
        /// <summary>
        /// Tells GetLocation and listComboBox_SelectedIndexChanged whether the floating combo box
        /// is showing servers (true) or catalogs (false).
        /// </summary>
        private static bool bServers = false;
        /// <summary>
        /// Stays false while the combo box is being filled and preselected, so that any selection
        /// changes fired in that time are not written back into the grid.
        /// </summary>
        private static bool bSelItem = false;
        /// <summary>
        /// Character used to mask password cells in CellFormatting. The constructor may replace it
        /// with the system's password character.
        /// </summary>
        private static char _passwordChar = '*';
        private System.ComponentModel.IContainer components;
        private Button cancelButton;
        private Button acceptButton;
        private DataGridView installServersGridView;
        private CheckBox showPasswordcheckBox;
        private ComboBox listComboBox;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem nuevo;
        private ToolStripMenuItem eliminar;
        #endregion

        /// <summary>
        /// Libera los recursos utilizados
        /// </summary>
        /// <param name="disposing">true si el codigo administrador el recurso de destruye; De lo contrario, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Esta llamada al método es necesaria para dar soporte al dispositivo .NET Framework. No se puede modificar 
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cancelButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.installServersGridView = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.nuevo = new System.Windows.Forms.ToolStripMenuItem();
            this.eliminar = new System.Windows.Forms.ToolStripMenuItem();
            this.showPasswordcheckBox = new System.Windows.Forms.CheckBox();
            this.listComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.installServersGridView)).BeginInit();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.cancelButton.Location = new System.Drawing.Point(453, 343);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(89, 31);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "&Cancelar";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // acceptButton
            // 
            this.acceptButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.acceptButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.acceptButton.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.acceptButton.Location = new System.Drawing.Point(358, 343);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(89, 31);
            this.acceptButton.TabIndex = 2;
            this.acceptButton.Text = "&Aceptar";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // installServersGridView
            // 
            this.installServersGridView.AllowUserToAddRows = false;
            this.installServersGridView.AllowUserToDeleteRows = false;
            this.installServersGridView.AllowUserToResizeRows = false;
            this.installServersGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.installServersGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.installServersGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.installServersGridView.ContextMenuStrip = this.contextMenuStrip;
            this.installServersGridView.Location = new System.Drawing.Point(12, 12);
            this.installServersGridView.MultiSelect = false;
            this.installServersGridView.Name = "installServersGridView";
            this.installServersGridView.Size = new System.Drawing.Size(530, 324);
            this.installServersGridView.TabIndex = 0;
            this.installServersGridView.Visible = false;
            this.installServersGridView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.installServersGridView_CellValidated);
            this.installServersGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.installServersGridView_CellFormatting);
            this.installServersGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.installServersGridView_CellValidating);
            this.installServersGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.installServersGridView_EditingControlShowing);
            this.installServersGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.installServersGridView_DataError);
            this.installServersGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.installServersGridView_KeyDown);
            this.installServersGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.installServersGridView_CellEnter);
            this.installServersGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.installServersGridView_CellContentClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nuevo,
            this.eliminar});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenuStrip.ShowImageMargin = false;
            this.contextMenuStrip.Size = new System.Drawing.Size(96, 48);
            // 
            // nuevo
            // 
            this.nuevo.Name = "nuevo";
            this.nuevo.Size = new System.Drawing.Size(95, 22);
            this.nuevo.Text = "Nuevo";
            this.nuevo.Click += new System.EventHandler(this.nuevo_Click);
            // 
            // eliminar
            // 
            this.eliminar.Name = "eliminar";
            this.eliminar.Size = new System.Drawing.Size(95, 22);
            this.eliminar.Text = "Eliminar";
            this.eliminar.Click += new System.EventHandler(this.eliminar_Click);
            // 
            // showPasswordcheckBox
            // 
            this.showPasswordcheckBox.AutoSize = true;
            this.showPasswordcheckBox.BackColor = System.Drawing.Color.Transparent;
            this.showPasswordcheckBox.Cursor = System.Windows.Forms.Cursors.Default;
            this.showPasswordcheckBox.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.showPasswordcheckBox.Location = new System.Drawing.Point(12, 348);
            this.showPasswordcheckBox.Name = "showPasswordcheckBox";
            this.showPasswordcheckBox.Size = new System.Drawing.Size(163, 20);
            this.showPasswordcheckBox.TabIndex = 3;
            this.showPasswordcheckBox.TabStop = false;
            this.showPasswordcheckBox.Text = "&Mostrar contraseñas";
            this.showPasswordcheckBox.UseVisualStyleBackColor = false;
            this.showPasswordcheckBox.Visible = false;
            this.showPasswordcheckBox.Click += new System.EventHandler(this.showPasswordcheckBox_Click);
            // 
            // listComboBox
            // 
            this.listComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.listComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.listComboBox.Font = new System.Drawing.Font("Verdana", 9F);
            this.listComboBox.FormattingEnabled = true;
            this.listComboBox.Location = new System.Drawing.Point(181, 347);
            this.listComboBox.Name = "listComboBox";
            this.listComboBox.Size = new System.Drawing.Size(261, 22);
            this.listComboBox.TabIndex = 4;
            this.listComboBox.Visible = false;
            this.listComboBox.SelectedIndexChanged += new System.EventHandler(this.listComboBox_SelectedIndexChanged);
            this.listComboBox.Leave += new System.EventHandler(this.listComboBox_Leave);
            this.listComboBox.MouseLeave += new System.EventHandler(this.listComboBox_Leave);
            this.listComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listComboBox_KeyDown);
            // 
            // AdvancedServer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(554, 385);
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Controls.Add(this.showPasswordcheckBox);
            this.Controls.Add(this.listComboBox);
            this.Controls.Add(this.installServersGridView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.acceptButton);
            this.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Opciones avanzadas";
            this.Load += new System.EventHandler(this.AdvancedServer_Load);
            this.Shown += new System.EventHandler(this.AdvancedServer_Shown);
            this.Activated += new System.EventHandler(this.AdvancedServer_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.AdvancedServer_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.installServersGridView)).EndInit();
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public AdvancedServer()
        {
            // InitializeComponent must run before the background image is set, because it creates
            // the controls and sets up the form's layout.
            InitializeComponent();
            // carga la imagen de fondo
            BackgroundImage = (Image) Tools.SetBackgroundImage();

            // carga el caracter que pudiera utilizar PasswordChar
            TextBox aux = new TextBox();
            // Switching on UseSystemPasswordChar on a throwaway TextBox makes its PasswordChar
            // report the character the system uses, so masked cells can match ordinary password
            // boxes.
            aux.UseSystemPasswordChar = true;
            // The fallback to '*' applies only if the string test succeeds; otherwise the
            // TextBox's character is used.
            _passwordChar = String.IsNullOrEmpty(aux.PasswordChar.ToString()) ? '*' : aux.PasswordChar;
            // The TextBox is only needed to read that one character, so it is disposed straight
            // away.
            aux.Dispose();
        }

        /// <summary>
        /// Carga los datos del grid
        /// </summary>
        private void InitializeGrid()
        {
            try
            {
                // The table and the lists are static, so they are shared by every instance of this
                // dialog. DisposeGrid, which runs whenever the dialog closes, removes the table
                // again so that the next Load can add it.
                sData.Tables.Add("Servers");
                // Each Setup.InstallData in this list becomes one row of the table, in the same
                // order.
                List<Setup.InstallData> lData = Setup.DataList;
                
                // The column names here must match the DataPropertyName of the grid columns added
                // below, and the names that acceptButton_Click, nuevo_Click and the cell handlers
                // read.
                sData.Tables["Servers"].Columns.Add("path", typeof(string));
                sData.Tables["Servers"].Columns.Add("source", typeof(string));
                sData.Tables["Servers"].Columns.Add("catalog", typeof(string));
                sData.Tables["Servers"].Columns.Add("newdatabase", typeof(bool));
                sData.Tables["Servers"].Columns.Add("integrated", typeof(bool));
                sData.Tables["Servers"].Columns.Add("pwdsa", typeof(string));
                sData.Tables["Servers"].Columns.Add("pwdsage", typeof(string));
                sData.Tables["Servers"].Columns.Add("pwdapp", typeof(string));                

                DataRow regActual;
                // For example, three records in Setup.DataList give three rows. An empty list
                // gives an empty table and a grid with no rows.
                foreach (Setup.InstallData reg in lData)
                {
                    regActual = sData.Tables["Servers"].NewRow();

                    regActual["path"] = reg.PathData;
                    regActual["source"] = reg.DataSource;
                    regActual["catalog"] = reg.Catalog;
                    regActual["newdatabase"] = reg.NewDataBase;
                    regActual["integrated"] = reg.Integrated;
                    regActual["pwdsa"] = reg.pwdsa;
                    regActual["pwdsage"] = reg.pwdsage;
                    regActual["pwdapp"] = reg.pwdapp;
                    // This overwrites the value set a few lines above, so every row loaded from
                    // Setup.DataList starts with newdatabase false. The flag is set again only
                    // when the catalog cell is validated.
                    regActual["newdatabase"] = false;

                    sData.Tables["Servers"].Rows.Add(regActual);
                }

                // Columns are built by hand below, so automatic generation is turned off. Without
                // this, the bound table would add a second set of columns.
                installServersGridView.AutoGenerateColumns = false;
                // EditOnEnter opens the editor as soon as a cell gets focus. EditingControlShowing
                // then decides on the masking and whether the editor is enabled.
                installServersGridView.EditMode = DataGridViewEditMode.EditOnEnter;

                DataGridViewTextBoxColumn column0 = new DataGridViewTextBoxColumn();
                column0.Name = "path";
                column0.DataPropertyName = "path";
                column0.Width = 220;
                column0.HeaderText = "Ubicación";
                column0.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column0);

                // Button cell that shows ".." and opens a folder dialog for the row's path (see
                // CellContentClick). It is hidden later together with path.
                DataGridViewButtonColumn column1 = new DataGridViewButtonColumn();
                column1.Width = 20;
                column1.FlatStyle = FlatStyle.Standard;
                column1.HeaderText = "";
                column1.Name = "btnCol1";
                column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column1.SortMode = DataGridViewColumnSortMode.NotSortable;
                column1.Resizable = DataGridViewTriState.False;
                column1.Text = "..";
                column1.UseColumnTextForButtonValue = true;
                installServersGridView.Columns.Add(column1);

                DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
                column2.Name = "source";
                column2.DataPropertyName = "source";
                column2.Width = 140;
                column2.HeaderText = "Servidor";
                column2.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column2);
                // The server column is hidden, so its value can only be set through the server
                // button logic or copied from Setup when a row is added.
                installServersGridView.Columns["source"].Visible = false;

                // Server button, named btnCol2. CellContentClick and GetLocation find it by this
                // name, and KeyDown treats index 2 (source) as its partner cell.
                DataGridViewButtonColumn column3 = new DataGridViewButtonColumn();
                column3.Width = 20;
                column3.FlatStyle = FlatStyle.Standard;
                column3.HeaderText = "";
                column3.Name = "btnCol2";
                column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column3.SortMode = DataGridViewColumnSortMode.NotSortable;
                column3.Resizable = DataGridViewTriState.False;
                column3.Text = "..";
                column3.UseColumnTextForButtonValue = true;
                installServersGridView.Columns.Add(column3);
                installServersGridView.Columns["btnCol2"].Visible = false;

                DataGridViewTextBoxColumn column4 = new DataGridViewTextBoxColumn();
                column4.Name = "catalog";
                column4.DataPropertyName = "catalog";
                column4.Width = 140;
                column4.HeaderText = "Base de datos";
                column4.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column4);

                // Catalog button, named btnCol3. In the grid's column order it sits right after
                // catalog at index 4, which GetLocation relies on to place the combo box over the
                // catalog cell.
                DataGridViewButtonColumn column5 = new DataGridViewButtonColumn();
                column5.Width = 20;
                column5.FlatStyle = FlatStyle.Standard;
                column5.HeaderText = "";
                column5.Name = "btnCol3";
                column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                column5.SortMode = DataGridViewColumnSortMode.NotSortable;                
                column5.Resizable = DataGridViewTriState.False;
                column5.Text = "..";
                column5.UseColumnTextForButtonValue = true;
                installServersGridView.Columns.Add(column5);

                DataGridViewCheckBoxColumn column6 = new DataGridViewCheckBoxColumn();
                column6.Name = "newdatabase";
                column6.DataPropertyName = "newdatabase";
                column6.Width = 100;
                column6.HeaderText = "Nueva";
                column6.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column6);
                installServersGridView.Columns["newdatabase"].Visible = false;

                DataGridViewCheckBoxColumn column7 = new DataGridViewCheckBoxColumn();
                column7.Name = "integrated";
                column7.DataPropertyName = "integrated";
                column7.Width = 100;
                column7.HeaderText = "Seg. integrada";
                column7.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column7);
                installServersGridView.Columns["integrated"].Visible = false;

                DataGridViewTextBoxColumn column8 = new DataGridViewTextBoxColumn();
                column8.Name = "pwdsa";
                column8.DataPropertyName = "pwdsa";
                column8.Width = 110;
                column8.HeaderText = "Contraseña sa";
                column8.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column8);

                DataGridViewTextBoxColumn column9 = new DataGridViewTextBoxColumn();
                column9.Name = "pwdsage";
                column9.DataPropertyName = "pwdsage";
                column9.Width = 110;
                column9.HeaderText = "Contraseña sage";
                column9.SortMode = DataGridViewColumnSortMode.NotSortable;
                installServersGridView.Columns.Add(column9);

                DataGridViewTextBoxColumn column10 = new DataGridViewTextBoxColumn();
                column10.Name = "pwdapp";
                column10.DataPropertyName = "pwdapp";
                column10.Width = 110;
                column10.HeaderText = "Contraseña administrador";
                column10.SortMode = DataGridViewColumnSortMode.NotSortable;                
                installServersGridView.Columns.Add(column10);

                // Binding happens after every column exists, so the DataPropertyName mappings take
                // effect at once.
                installServersGridView.DataSource = sData.Tables["Servers"];
                installServersGridView.Visible = true;
                // path, btnCol1 and pwdsa stay in the grid as hidden columns. The handlers still
                // read and write their values by name.
                installServersGridView.Columns["path"].Visible = false;
                installServersGridView.Columns["btnCol1"].Visible = false;
                installServersGridView.Columns["pwdsa"].Visible = false;
                installServersGridView.Columns["pwdsage"].Visible = false;                
                // The catalog cannot be typed in directly. It is set only from the combo box, in
                // listComboBox_SelectedIndexChanged, which starts an edit before writing the
                // value.
                installServersGridView.Columns["catalog"].ReadOnly = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Libera el grid.
        /// </summary>
        private void DisposeGrid()
        {
            // Each step depends on the table still being in sData. Any exception, such as when the
            // table is already gone, is swallowed, and the steps after it are skipped.
            try
            {
                // The grid is disposed before its data source is removed, so it never has to
                // redraw over a table that no longer exists.
                installServersGridView.Dispose();
                sData.Tables["Servers"].Dispose();
                // Removing the table lets the next InitializeGrid call add a new "Servers" table
                // to the static DataSet without clashing over the name.
                sData.Tables.Remove("Servers");
                sData.Dispose();
                // Catalogs belong to the server queried in this session, so they are dropped.
                // _listServers is kept.
                _listDataBases.Clear();
                // Lets the next opening of the dialog query for servers again.
                bAddServers = false;
            }
            catch
            {            
            }
        }

        /// <summary>
        /// Carga los servidores
        /// </summary>
        private void AddServers()
        {
            try
            {
                // Only the first server button click after opening runs the query, because later
                // clicks find bAddServers already true.
                if (!bAddServers)
                {
                    // The flag is set before the call, so a failing query is not retried in this
                    // session. The catch only restores the cursor and shows the message.
                    Cursor = Cursors.WaitCursor;
                    bAddServers = true;
                    // The current list, which already holds the table's servers added by
                    // AddFixServers, is passed in and replaced by whatever Tools.GetServers
                    // returns.
                    _listServers = Tools.GetServers(_listServers);
                    Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Carga los servidores guardados en la base de datos
        /// </summary>
        private void AddFixServers()
        {
            string sInServer;
            string sAux = "";
            try
            {
                // Runs once at Load, so every server already used by a row appears in the combo
                // box even if the network query does not return it.
                foreach (DataRow rAux in sData.Tables["Servers"].Rows)
                {
                    sAux = (string) rAux["source"];
                    // An exact, case-sensitive match. For example, "SRV01" in a row and "srv01" in
                    // the list are counted as two entries, and both are kept.
                    sInServer = _listServers.Find(delegate(string aux) { return aux == sAux; });
                    // si no existe lo agrega para que no se pierda
                    if (sInServer == null)
                    {
                        _listServers.Add(sAux);
                    }
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Carga los catalogos
        /// </summary>
        private void LoadCatalogs(DataGridViewRow row)
        {
            try
            {
                // row.Cells["source"].Value must not be null; otherwise ToString throws, and the
                // catch clears the catalog list.
                string sSource = row.Cells["source"].Value.ToString();
                string sPwdSa = row.Cells["pwdsa"].Value.ToString();
                bool bIntegrated = (bool) row.Cells["integrated"].Value;

                // The query runs only when the row's server differs from _currentServer, ignoring
                // case. CellContentClick resets _currentServer to "" first, so a row with an empty
                // source skips the query and keeps the previous list.
                if (string.Compare(sSource, _currentServer, true) != 0)
                {
                    Cursor = Cursors.WaitCursor;
                    // The password passed to Tools.GetCatalogs comes from the pwdsage cell,
                    // together with the Consts.SQLLogins.logic login. The pwdsa value read above
                    // is replaced.
                    sPwdSa = row.Cells["pwdsage"].Value.ToString();
                    _listDataBases = Tools.GetCatalogs(sSource, Consts.SQLLogins.logic, sPwdSa, false);
                    // Recorded only after the query succeeds, so a failed query leaves the old
                    // cache key until the catch sets it.
                    _currentServer = sSource;
                    Cursor = Cursors.Default;
                }
            }
            catch (Exception ex)
            {
                Cursor = Cursors.Default;
                // A failed query leaves an empty list. The catalog combo box then finds no items
                // and hides itself.
                _listDataBases.Clear();
                // Setting the key even on failure means a later call for the same server, made
                // without a reset, does not query again.
                _currentServer = row.Cells["source"].Value.ToString();
                MessageBox.Show(ex.Message, Setup.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }


        /// <summary>
        /// Retorna la posicion de la lista desplegable junto a la celda
        /// </summary>
        private Point GetLocation(int columIndex, int rowIndex)
        {
            // The cell passed in is a button cell. Its display rectangle is relative to the grid,
            // so the grid's own location is added to get form coordinates.
            Rectangle r = installServersGridView.GetCellDisplayRectangle(columIndex, rowIndex, true);
            int x = r.X + installServersGridView.Location.X;
            int y = r.Y + installServersGridView.Location.Y;

            if (bServers)
            {
                listComboBox.Width = installServersGridView.Columns["source"].Width;
                // Moves x left by the width of the text column before the button. For example, a
                // catalog button at x 400 with a 140-wide catalog column gives x 260.
                x -= listComboBox.Width;
                // The combo box is widened to cover both cells. In the catalog case, 140 + 20
                // gives a width of 160, spanning the catalog cell and its button.
                listComboBox.Width = listComboBox.Width + installServersGridView.Columns["btnCol2"].Width;
            }
            else
            {
                listComboBox.Width = installServersGridView.Columns["catalog"].Width;
                x -= listComboBox.Width;
                listComboBox.Width = listComboBox.Width + installServersGridView.Columns["btnCol3"].Width;
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Carga los datos del formulario
        /// </summary>
        private void AdvancedServer_Load(object sender, EventArgs e)
        {     
            // Order matters: AddFixServers reads the "Servers" table, which InitializeGrid creates
            // and fills.
            InitializeGrid();
            // Seeds _listServers with the servers already in use before any network query is made.
            AddFixServers();
            Refresh();
        }

        /// <summary>
        /// Acepta los cambios realizados
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            int numReg = 0;
            Setup.InstallData dbAux;

            // The list is rebuilt from scratch, so records deleted in the grid disappear from
            // Setup.DataList as well.
            Setup.DataList.Clear();

            foreach (DataRow row in sData.Tables["Servers"].Rows)
            {
                // Rows with an empty server or catalog are left out. For example, a row added with
                // Nuevo whose catalog was never chosen is dropped on Accept.
                if (!String.IsNullOrEmpty(row["source"].ToString()) && !String.IsNullOrEmpty(row["catalog"].ToString()))
                {
                    dbAux = new Setup.InstallData();
                    dbAux.PathData = !String.IsNullOrEmpty(row["path"].ToString()) ? row["path"].ToString() : "";
                    dbAux.DataSource = !String.IsNullOrEmpty(row["source"].ToString()) ? row["source"].ToString() : "";
                    dbAux.Catalog = !String.IsNullOrEmpty(row["catalog"].ToString()) ? row["catalog"].ToString() : "";
                    dbAux.Integrated = false;
                    // The bool columns may hold DBNull, so they default to false unless a value is
                    // present.
                    if (row["integrated"] != System.DBNull.Value)
                    {
                        dbAux.Integrated = Convert.ToBoolean(row["integrated"]);
                    }
                    dbAux.pwdsa = !String.IsNullOrEmpty(row["pwdsa"].ToString()) ? row["pwdsa"].ToString() : "";
                    dbAux.pwdsage = !String.IsNullOrEmpty(row["pwdsage"].ToString()) ? row["pwdsage"].ToString() : "";
                    dbAux.pwdapp = !String.IsNullOrEmpty(row["pwdapp"].ToString()) ? row["pwdapp"].ToString() : "";
                    dbAux.NewDataBase = false;
                    if (row["newdatabase"] != System.DBNull.Value)
                    {
                        dbAux.NewDataBase = Convert.ToBoolean(row["newdatabase"]);
                    }
                    Setup.DataList.Add(dbAux);
                    numReg++;
                }
            }

            // The table is read in full above before DisposeGrid removes it. The designer sets
            // acceptButton's DialogResult to OK, so ShowDialog callers see OK.
            DisposeGrid();
            
            Close();
        }

        /// <summary>
        /// Cancela los cambios realizados
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Setup.DataList is not touched here, so the records stay as they were when the dialog
            // opened.
            DisposeGrid();

            Close();
        }

        /// <summary>
        /// Muestra u oculta las contraseñas
        /// </summary>
        private void showPasswordcheckBox_Click(object sender, EventArgs e)
        {
            // The masking lives in CellFormatting, which reads the check box each time a cell is
            // drawn. A refresh is therefore enough to show or hide the passwords.
            installServersGridView.Refresh();
        }

        /// <summary>
        /// Entra en la celda del grid
        /// </summary>
        private void installServersGridView_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            DataGridViewRow row = installServersGridView.Rows[e.RowIndex];
            // ReadOnly is set per column, but it is recalculated on entering each cell. In effect
            // it follows the newdatabase flag of the row being edited.
            bool bNewDataBase = (bool) installServersGridView.Rows[e.RowIndex].Cells["newdatabase"].Value;
            // path, its folder button and pwdsa can be edited only for rows flagged as new
            // databases. The path check in CellValidated and the folder dialog in CellContentClick
            // follow the same rule.
            installServersGridView.Columns["path"].ReadOnly = !bNewDataBase;
            installServersGridView.Columns["btnCol1"].ReadOnly = !bNewDataBase;
            installServersGridView.Columns["pwdsa"].ReadOnly = !bNewDataBase;
        }

        /// <summary>
        /// Valida la celda 
        /// </summary>
        private void installServersGridView_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                // Events with index -1 belong to header cells and are ignored.
                if (e.ColumnIndex != -1 && e.RowIndex != -1)
                {
                    // compara si se esta cambiando la contraseña de sage
                    if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "pwdsage", true) == 0)
                    {
                        // Copies the new sage password to every other row with the same server,
                        // ignoring case. For example, changing it on one "SRV01" row also updates
                        // the rows on "srv01".
                        string sSource = installServersGridView.Rows[e.RowIndex].Cells["source"].Value.ToString();
                        string sPasswordsage = installServersGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();

                        foreach (DataGridViewRow row in installServersGridView.Rows)
                        {
                            // The current row is skipped because it already holds the new value.
                            if (row.Index != e.RowIndex && string.Compare(sSource, row.Cells["source"].Value.ToString(), true) == 0)
                            {
                                row.Cells[e.ColumnIndex].Value = sPasswordsage;
                            }
                        }
                    }
                    // compara si se ha cambiado la carpeta para bases de datos nuevas
                    else if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "path", true) == 0 && (bool)installServersGridView.Rows[e.RowIndex].Cells["newdatabase"].Value)
                    {
                        // Applies only to new-database rows. The path is trimmed first, so a path
                        // of only spaces counts as empty.
                        string sPath = installServersGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().Trim();
                        if (String.IsNullOrEmpty(sPath))
                        {
                            // CellValidated runs after the value has been committed, so these
                            // exceptions only lead to the warning in the catch. The value stays in
                            // the cell.
                            throw new ArgumentException("Debe informar una carpeta.");
                        }
                        else if (!Tools.CheckLocalDrive(sPath))
                        {
                            throw new ArgumentException("Solo se permiten unidades locales.");
                        }
                    }
                    // compara si se ha seleccionado o introducido una nueva base de datos
                    else if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "catalog", true) == 0)
                    {
                        DataGridViewRow row = installServersGridView.Rows[e.RowIndex];
                        DataSet dsAux = null;
                        bool bAux = false;

                        Setup.InstallData dbAux = new Setup.InstallData();
                        dbAux.DataSource = row.Cells["source"].Value.ToString();
                        dbAux.Catalog = row.Cells["catalog"].Value.ToString();
                        dbAux.Integrated = Convert.ToBoolean(row.Cells["integrated"].Value);
                        dbAux.pwdsa = row.Cells["pwdsa"].Value.ToString();
                        dbAux.pwdsage = row.Cells["pwdsage"].Value.ToString();
                        
                        // CheckNewDataBase gets a record built from the row's current cells.
                        // bDataBase is the negation of its result, and newdatabase stores that
                        // result.
                        bool bDataBase = !Tools.CheckNewDataBase(dbAux, ref bAux, true, ref dsAux);
                        row.Cells["newdatabase"].Value = !bDataBase;
                        if (bDataBase)
                        {
                            // When the check returns false and fills dsAux with at least one row,
                            // the path is taken from that data.
                            if (dsAux != null && dsAux.Tables.Count > 0 && dsAux.Tables[0].Rows.Count > 0)
                            {
                                try
                                {
                                    // Keeps only the directory of the first row's filename. For
                                    // example, C:\Data\App.mdf gives C:\Data.
                                    row.Cells["path"].Value = System.IO.Path.GetDirectoryName(dsAux.Tables[0].Rows[0]["filename"].ToString());
                                }
                                catch
                                {
                                    // If GetDirectoryName throws on the filename, the path is
                                    // cleared rather than left stale.
                                    row.Cells["path"].Value = "";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here is reported as a warning without cancelling, since this event
                // cannot undo the change.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Cancela la celda 
        /// </summary>
        private void installServersGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            try
            {
                DataGridViewRow row = installServersGridView.Rows[e.RowIndex];
                // compara si se esta cambiando la contraseña del servidor
                if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "pwdsa", true) == 0)
                {
                    // si se cambio la contraseña de servidor se debe recargar los catalogos
                    if (string.Compare(e.FormattedValue.ToString(), row.Cells[e.ColumnIndex].Value.ToString(), true) != 0)
                    {
                        // A changed pwdsa, compared without regard to case, invalidates the
                        // catalog cache, so the next LoadCatalogs queries the server again.
                        _currentServer = "";
                    }
                }
                // compara si se ha seleccionado o introducido una nueva base de datos
                else if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "catalog", true) == 0)
                {
                    // The new value is trimmed before it is compared. The other rows' stored
                    // catalogs are compared as they are, ignoring case.
                    string sCatalog = e.FormattedValue.ToString().Trim();

                    // la base de datos no puede estar repetida en el grid
                    foreach (DataGridViewRow rAux in installServersGridView.Rows)
                    {
                        // For example, typing "Conta " while another row holds "CONTA" is rejected
                        // as a duplicate.
                        if (rAux.Index != e.RowIndex && string.Compare((string)rAux.Cells[e.ColumnIndex].Value, sCatalog, true) == 0)
                        {
                            throw new Exception("El nombre de la base de datos está repetido.");
                        }
                    }

                    // checkea el nombre de la base de datos
                    Tools.ValidateCatalog(sCatalog);
                }
            }
            catch (Exception ex)
            {
                // Cancelling keeps the user in the cell until the value passes both the duplicate
                // check and Tools.ValidateCatalog.
                e.Cancel = true;
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Evento de escrita de la celda
        /// </summary>
        private void installServersGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Header cells have index -1 and hold no data to mask.
            if (e.ColumnIndex == -1 || e.RowIndex == -1)
            {
                return;
            }

            // si se estan mostrando los password
            if
            (
                string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "pwdsa") == 0 
                || string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "pwdsage") == 0
                || string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "pwdapp") == 0        
            )
            {
                if (e.Value == null)
                {
                    return;
                }
                // Masking happens only while "show passwords" is off, and never for the cell being
                // edited. EditingControlShowing hides the editor's text instead.
                if (!showPasswordcheckBox.Checked)
                {
                    if (!installServersGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].IsInEditMode)
                    {
                        // Replaces the text with a run of mask characters of the same length, so
                        // "abc" is drawn as "***". Empty values are left empty. Only the displayed
                        // value changes; the bound data is untouched.
                        string cellValue = e.Value.ToString();
                        if (!string.IsNullOrEmpty(cellValue))
                            e.Value = new string(_passwordChar, e.Value.ToString().Length);
                    }
                }
            }
        }


        /// <summary>
        /// Evento de escritura de la celda en modo edicion
        /// </summary>
        private void installServersGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The editor uses the system password character for the three password columns unless
            // the check box is ticked. The else branch turns masking off again, because one
            // editing control is reused for text columns.
            if (!showPasswordcheckBox.Checked && 
                (
                    string.Compare(installServersGridView.Columns[installServersGridView.CurrentCell.ColumnIndex].Name, "pwdsa") == 0 
                    || string.Compare(installServersGridView.Columns[installServersGridView.CurrentCell.ColumnIndex].Name, "pwdsage") == 0
                    || string.Compare(installServersGridView.Columns[installServersGridView.CurrentCell.ColumnIndex].Name, "pwdapp") == 0                
                )
               )
            {
                ((DataGridViewTextBoxEditingControl)e.Control).UseSystemPasswordChar = true;
            }
            else
            {
                ((DataGridViewTextBoxEditingControl)e.Control).UseSystemPasswordChar = false;
            }

            // si las celdas son de solo lectura no se pueden editar
            if(installServersGridView.Columns[installServersGridView.CurrentCell.ColumnIndex].ReadOnly)
            {
                // Read-only columns, such as catalog or a path on a row that is not new, get a
                // disabled editor, so EditOnEnter cannot be used to type into them.
                e.Control.Enabled = false;
            }
            else
            {
                e.Control.Enabled = true;
            }
        }

        /// <summary>
        /// Controla los errores del grid
        /// </summary>
        private void installServersGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Conversion errors are cancelled silently, so the grid's default error dialog never
            // appears.
            e.Cancel = true;
        }

        /// <summary>
        /// Evento de se produce cuando se hace click sobre un control dentro de la celda
        /// </summary>
        private void installServersGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // selecciona un directorio para cada base de datos
            if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "btnCol1") == 0)
            {
                // The ReadOnly flag was set in CellEnter from the row's newdatabase value, so the
                // folder dialog opens only for new-database rows.
                if (!installServersGridView.Columns["btnCol1"].ReadOnly)
                {
                    // The current path is passed in as the starting folder, and whatever
                    // Tools.OpenFolderDialog returns is written back to the cell.
                    installServersGridView.CurrentRow.Cells["path"].Value = Tools.OpenFolderDialog(this, installServersGridView.CurrentRow.Cells["path"].Value.ToString(), "Seleccione la carpeta de instalación de la aplicación.");
                }
            }
            // combo box de selección de servidores
            else if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "btnCol2") == 0)
            {
                // A second click on the button while the combo box is open closes it (else
                // branch).
                if (!listComboBox.Visible)
                {
                    // The mode must be set before GetLocation and before any selection, because
                    // both branch on bServers.
                    bServers = true;
                    if (!bAddServers)
                    {
                        AddServers();
                    }

                    bSelItem = false;
                    
                    // The same list object may be assigned again here. Changes made to it by
                    // AddServers show up because it is bound again on each click.
                    listComboBox.DataSource = _listServers;
                    listComboBox.Refresh();

                    // Placed over the server cell and its button, as computed by GetLocation.
                    listComboBox.Location = GetLocation(e.ColumnIndex, e.RowIndex);
                    listComboBox.Visible = true;
                    // With no items the combo box is hidden again at once, so an empty list never
                    // shows.
                    if (listComboBox.Items.Count > 0)
                    {
                        listComboBox.DroppedDown = true;
                        // Preselects the row's current server. This happens while bSelItem is
                        // still false, so it is not written back.
                        if (installServersGridView.CurrentRow.Cells["source"].Value != null)
                        {
                            listComboBox.SelectedItem = installServersGridView.CurrentRow.Cells["source"].Value.ToString();
                        }
                        // Focusing the grid and then the combo box moves focus onto the combo box,
                        // so keys such as Escape reach listComboBox_KeyDown.
                        installServersGridView.Focus();
                        listComboBox.Focus();
                    }
                    else
                    {
                        listComboBox.Visible = false;
                    }

                    // From here on, a selection made by the user is copied into the grid.
                    bSelItem = true;
                }
                else
                {
                    listComboBox.Visible = false;
                }
            }
            // combo box de selección de catalogos
            else if (string.Compare(installServersGridView.Columns[e.ColumnIndex].Name, "btnCol3") == 0)
            {
                if (!listComboBox.Visible)
                {
                    bServers = false;
                    DataGridViewRow row = installServersGridView.CurrentRow;
                    // Resetting the cache key makes LoadCatalogs query the row's server on every
                    // click instead of reusing the last list.
                    _currentServer = "";
                    LoadCatalogs(row);

                    // The data source is cleared first so that binding _listDataBases again
                    // refreshes the items, even when LoadCatalogs kept the same list object.
                    listComboBox.DataSource = null;
                    listComboBox.Items.Clear();
                    bSelItem = false;
                    listComboBox.DataSource = _listDataBases;
                    listComboBox.Location = GetLocation(e.ColumnIndex, e.RowIndex);
                    listComboBox.Visible = true;
                    if (listComboBox.Items.Count > 0)
                    {
                        listComboBox.DroppedDown = true;
                        if (installServersGridView.CurrentRow.Cells["catalog"].Value != null)
                        {
                            listComboBox.SelectedItem = installServersGridView.CurrentRow.Cells["catalog"].Value.ToString();
                        }
                        installServersGridView.Focus();
                        listComboBox.Focus();
                    }
                    else
                    {
                        listComboBox.Visible = false;
                    }
                    
                    bSelItem = true;
                }
                else
                {
                    listComboBox.Visible = false;
                }
            }            
        }

        /// <summary>
        /// Evento que se produce cuando se pulsa una tecla sobre el grid
        /// </summary>
        private void installServersGridView_KeyDown(object sender, KeyEventArgs e)
        {            
            // Indexes 2 and 4 are the source and catalog columns, the partner cells of the two
            // combo buttons. Keys pressed in any other cell close the floating combo box.
            if (installServersGridView.CurrentCell.ColumnIndex != 2 && installServersGridView.CurrentCell.ColumnIndex != 4)
            {
                listComboBox.Visible = false;
            }
        }

        /// <summary>
        /// Evento que se genera cuando la caja de texto pierde el foco
        /// </summary>
        private void listComboBox_Leave(object sender, EventArgs e)
        {
            // Also wired to MouseLeave, so moving the pointer off the combo box closes it as well.
            listComboBox.Visible = false;
        }

        /// <summary>
        /// Evento que se genera cuando selecciona un elemento de la caja de texto
        /// </summary>
        private void listComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Hidden first, so the combo box closes on any selection change, including the ones
            // made while it is being filled.
            listComboBox.Visible = false;
            // Only a non-empty text chosen after filling has finished (bSelItem true) is written
            // back.
            if (!String.IsNullOrEmpty(listComboBox.Text) && bSelItem)
            {
                if (bServers)
                {
                    // The server is written straight into the hidden source cell. The catalog
                    // cache is not reset here, because CellContentClick resets it before each
                    // catalog query.
                    installServersGridView.CurrentRow.Cells["source"].Value = listComboBox.Text;
                }
                else
                {
                    // The catalog column is read-only, so the cell is made current and put into
                    // edit mode before it is written. Leaving the cell then fires CellValidating
                    // and CellValidated for the new name.
                    installServersGridView.CurrentCell = installServersGridView.CurrentRow.Cells["catalog"];
                    installServersGridView.BeginEdit(true);
                    
                    installServersGridView.CurrentRow.Cells["catalog"].Value = listComboBox.Text.ToString();
                    installServersGridView.Focus();
                }
            }
        }

        /// <summary>
        /// Evento de pulsacion de tecla sobre la caja de texto
        /// </summary>
        private void listComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // si pulso la tecla escape
            if (e.KeyCode == Keys.Escape)
            {
                listComboBox.Visible = false;
            }
        }

        /// <summary>
        /// Agrega un nuevo registro a la lista
        /// </summary>
        private void nuevo_Click(object sender, EventArgs e)
        {
            // The grid is unbound while the row is added and bound again below, so it picks up the
            // new row along with its columns.
            installServersGridView.DataSource = null;
            DataRow regActual = sData.Tables["Servers"].NewRow();
            // The new row copies the server, passwords and flags from the first Setup record, and
            // its path from Setup.PathDatabase. The catalog starts empty, so the row is dropped on
            // Accept unless one is chosen.
            Setup.InstallData dbActual = Setup.GetDataElement(0);

            regActual["path"] = Setup.PathDatabase.Path;
            regActual["source"] = dbActual.DataSource;
            regActual["catalog"] = "";
            regActual["newdatabase"] = dbActual.NewDataBase;
            regActual["integrated"] = dbActual.Integrated;
            regActual["pwdsa"] = dbActual.pwdsa;
            regActual["pwdsage"] = dbActual.pwdsage;
            regActual["pwdapp"] = dbActual.pwdapp;

            sData.Tables["Servers"].Rows.Add(regActual);
            installServersGridView.DataSource = sData.Tables["Servers"];
            // The last grid row is the one just added, and selecting it lets eliminar_Click find
            // it in SelectedRows.
            installServersGridView.Rows[installServersGridView.Rows.Count - 1].Selected = true;
        }

        /// <summary>
        /// Elimina la lista de registros
        /// </summary>
        private void eliminar_Click(object sender, EventArgs e)
        {
            if (installServersGridView.RowCount > 0)
            {
                // Without a selected row the current row is offered for deletion. Otherwise the
                // prompt wording depends on whether one row or several are selected.
                if (installServersGridView.SelectedRows.Count == 0)
                {
                    if (MessageBox.Show("¿Desea eliminar el registro en curso?", Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The row is removed from the grid, and acceptButton_Click rebuilds
                        // Setup.DataList only from the rows left in the table.
                        DataGridViewRow row = installServersGridView.CurrentRow;
                        installServersGridView.Rows.Remove(row);   
                    }
                }
                else
                {
                    if (MessageBox.Show("¿Desea eliminar " + (installServersGridView.SelectedRows.Count == 1 ? "el registro seleccionado?" : "los registros seleccionados?"), Setup.Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Loops over SelectedRows and removes each row after a single
                        // confirmation.
                        foreach (DataGridViewRow row in installServersGridView.SelectedRows)
                        {
                            installServersGridView.Rows.Remove(row);                        
                        }
                    }
                }         
            }
        }

        /// <summary>
        /// Se cuando el formulario esta en el activo
        /// </summary>
        private void AdvancedServer_Activated(object sender, EventArgs e)
        {
            // Repaints the whole form each time it is activated, which also reapplies the password
            // masking.
            Refresh();
        }

        /// <summary>
        /// Se cuando el formulario se muestra por primea vez
        /// </summary>
        private void AdvancedServer_Shown(object sender, EventArgs e)
        {
            // Clears the catalog cache when the dialog is first shown, so the first catalog query
            // always runs for this opening.
            _currentServer = "";
        }

        /// <summary>
        /// Libera el grid también al cerrar con el botón de la ventana
        /// </summary>
        private void AdvancedServer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, including the title-bar button. After Accept or Cancel the
            // table is already gone, so this second call ends in DisposeGrid's empty catch.
            DisposeGrid();
        }
    }
}
