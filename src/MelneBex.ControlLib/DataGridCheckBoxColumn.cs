/*
 * A boolean DataGrid column whose checkbox is toggled inside Paint rather than by the base edit
 * logic. Edit records the row being edited and its current value. A later Paint of that same row
 * flips the stored value when the grid has focus and either the left mouse button is down over the
 * current cell or the space bar is held. The first toggle may ask for confirmation, and once
 * confirmed, later toggles go straight through. Rows whose DTOFieldInfo has an empty
 * DropDownListName paint only their background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MelneBex.PELTERIA.DomainModel;

namespace MelneBex.ControlLib
{
    /// <summary>
    /// Summary description for DataGridCheckBoxColumn.
    /// </summary>
    public class DataGridCheckBoxColumn : DataGridBoolColumn
    {
        #region Class-Level Attributes
        private bool saveValue;
        /// <summary>
        /// Row captured by the last Edit. The constructor sets it to -1, so no Paint can toggle a
        /// value before a cell has been edited.
        /// </summary>
        private int saveRow;
        private bool beingEdited;
        private DataGrid m_dataGrid;
        public const Int32 VK_SPACE = 0x20;
        /// <summary>
        /// GetKeyState returns a short whose sign bit is set while the key is down, which is why
        /// Paint tests for a value below zero.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern short GetKeyState(Int32 nVirtKey);
        /// <summary>
        /// Set once the user confirms the warning dialog. After that, toggles skip the prompt for
        /// the rest of this column's life.
        /// </summary>
        private bool isMappingContinued = false;
        private string AppName = "";
        private string WarnMessage = "";
        private bool DisplayWarningMessage = false;
        #endregion

        #region Class Events
        public event MelneBex.ControlLib.CheckBoxStateChangedEventHandler CheckBoxStateChanged;
        #endregion

        public DataGridCheckBoxColumn(DataGrid datagrid, string applicationName, string warnMessage, bool displayWarnMessage)
        {
            saveValue = false;
            saveRow = -1;
            beingEdited = false;
            m_dataGrid = datagrid;
            AppName = applicationName;
            WarnMessage = warnMessage;
            DisplayWarningMessage = displayWarnMessage;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            beingEdited = true;
            saveRow = rowNum;
            // Paint flips this captured value. For example, a row holding false at Edit is written
            // as true on the next qualifying Paint.
            saveValue = (bool)GetColumnValueAtRow(source, rowNum);
            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The grid's DataSource must be a DTOFieldInfo array indexed by row number, or these
            // casts throw.
            DTOFieldInfo[] dtoFieldInfoArray = (DTOFieldInfo[])m_dataGrid.DataSource;
            MelneBex.PELTERIA.DomainModel.DTOFieldInfo dtoFieldInfo = (DTOFieldInfo)dtoFieldInfoArray[rowNum];

            // If not dataacqusition-mapping or tray-profile, just paint the background.
            if (dtoFieldInfo.DropDownListName == "")
            {
                g.FillRectangle(backBrush, bounds);
                return;
            }

            // Otherwise continue painting according to datagrid state.
            Point clientPt = this.DataGridTableStyle.DataGrid.PointToClient(Control.MousePosition);
            DataGrid datagrid = this.DataGridTableStyle.DataGrid;
            bool HandlePainting = Control.MouseButtons == MouseButtons.Left && datagrid.GetCellBounds(datagrid.CurrentCell).Contains(clientPt);
            bool isSpaceBarPress = (GetKeyState(VK_SPACE) < 0);
            // The saveRow check limits the toggle to the row passed to the last Edit, so
            // repainting other rows never changes them.
            if (datagrid.Focused && (HandlePainting || isSpaceBarPress) && saveRow == rowNum)
            {
                if (!this.isMappingContinued)
                {
                    if (DisplayWarningMessage)
                    {
                        DialogResult result = MessageBox.Show(WarnMessage, AppName,
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                        // Cancel leaves saveValue unchanged, but the code below still writes that
                        // value back and raises the event.
                        if (result == DialogResult.OK)
                        {
                            this.isMappingContinued = true;
                            saveValue = !saveValue;
                        }

                    }
                    else
                    {
                        saveValue = !saveValue;
                    }
                }
                else
                {
                    saveValue = !saveValue;
                } //if !isMappingContinued

                // The value is written to the row and to SyncDropDown only when a handler is
                // attached. Without one, saveValue changes but the data source does not.
                if (CheckBoxStateChanged != null)
                {
                    int colnum = this.DataGridTableStyle.GridColumnStyles.IndexOf(this);

                    this.SetColumnValueAtRow(source, rowNum, saveValue);
                    dtoFieldInfo.SyncDropDown = saveValue;

                    CheckBoxStateChangedEventArgs e =
                        new CheckBoxStateChangedEventArgs(rowNum, colnum, saveValue);
                    CheckBoxStateChanged(this, e);
                }
            }

            // The base Paint draws the checkbox from the row's value, so a value written above
            // shows in this same paint.
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        }

        protected override bool Commit(CurrencyManager dataSource, int rowNum)
        {
            beingEdited = false;
            return base.Commit(dataSource, rowNum);
        }
    }
}
