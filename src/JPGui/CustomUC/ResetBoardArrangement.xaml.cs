/*
 * Builds a row-and-column grid of a panel's boards from their centre positions and lets the user
 * renumber the boards, either by one of sixteen walk patterns or by typing numbers into an
 * editable grid. The plxFile constructor groups the boards into rows and columns (initBoardsList),
 * pads each row with nulls so every board lines up with its column, stores the result in _boards
 * and records the four corner indices (initPoint). The pattern route and the manual route both
 * reorder _plxFile.Panel.Boards in place and set each component's and fiducial's BoardId to its
 * board's new 1-based position. The manual grid comes from initDataView and must pass
 * validateRepeat before updatePlxFile writes it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using JPBusinessLayerM.Plx;
using System.Data;

namespace JPGui.CustomUC
{
    /// <summary>
    /// Interaction logic for ResetBoardArrangement.xaml
    /// </summary>
    public partial class ResetBoardArrangement : Window
    {
        

        private const int ROW_INFRONT = 1;
        private const int ROW_SAME = 2;
        private const int ROW_BEHIND = 3;


        #region Language
        /// <summary>
        /// Set Language
        /// </summary>
        string message1;
        /// <summary>
        /// message1 and message2 come before the row and column numbers in validateRepeat's error
        /// lines and message3 before the entered value; message4 marks an out-of-range value,
        /// message5 a repeat, message6 a non-numeric entry, and message7 is the message box
        /// caption.
        /// </summary>
        string message2;
        string message3;
        string message4;
        string message5;
        string message6;
        string message7;
        /// <summary>
        /// Set Language text
        /// </summary>
        private void Set_Language()
        {
            //check review string value
            if (LanguageSetting.StrLanguage != null)
            {
                // The resource base name comes from the language setting and is looked up in
                // MainWindow's assembly; when StrLanguage is null nothing here runs, so the
                // headers keep their XAML text and message1 to message7 stay null.
                System.Resources.ResourceManager rm;
                rm = new System.Resources.ResourceManager(LanguageSetting.StrLanguage, typeof(MainWindow).Assembly);

                Auto.Header = rm.GetString("MultiBoa_LocateBoard_Auto");
                TabItemManual.Header = rm.GetString("MultiBoa_LocateBoard_Manual");
              
                SelectBoardPattern.Header = rm.GetString("ReserBoardArrang_SelBoaPattern");
                GroupManualBox.Header = rm.GetString("ReserBoardArrang_ManualBoardArrang");

                submit.Content = rm.GetString("ReserBoardArrang_Submit");
                Reset.Content = rm.GetString("ReserBoardArrang_Reset");
                Cancel.Content = rm.GetString("ReserBoardArrang_Cancel");

                message1 = rm.GetString("ResetBoarArrange_message1");
                message2 = rm.GetString("ResetBoarArrange_message2");
                message3 = rm.GetString("ResetBoarArrange_message3");
                message4 = rm.GetString("ResetBoarArrange_message4");
                message5 = rm.GetString("ResetBoarArrange_message5");
                message6 = rm.GetString("ResetBoarArrange_message6");
                message7 = rm.GetString("ResetBoarArrange_message7");
            }
        }
        #endregion

        /// <summary>
        /// Runs on load, so the error texts are in place before any button can be clicked.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Set_Language();
        }

        /// <summary>
        /// The parsed file whose Panel.Boards list this window reorders; the grid below holds
        /// references to the same board objects.
        /// </summary>
        PlxFileParser _plxFile;
        /// <summary>
        /// Grid indexed [row][column], with null for a slot that has no board.
        /// </summary>
        PlxBoardViewModel[][] _boards;

        /// <summary>
        /// Corner cells in grid coordinates, X being the column index and Y the row index; row 0
        /// holds the boards with the largest CenterY.
        /// </summary>
        Point topLeft;
        Point topRight;
        Point btmLeft;
        Point btmRight;
        // when the reference two points's distance less than 0.5 unit part, we consider the border.
        float percentage = 0.5f;
        /// <summary>
        /// Leaves _plxFile and _boards unset, so only the plxFile overload builds a grid to work
        /// on.
        /// </summary>
        public ResetBoardArrangement()
        {
            InitializeComponent();
        }
        public ResetBoardArrangement(PlxFileParser plxFile)
        {
            _plxFile = plxFile;
            // Order matters: initPoint reads the _boards built by initBoardsList, and BoardGrid
            // exists only after InitializeComponent.
            initBoardsList();
            initPoint();
            InitializeComponent();
            BoardGrid.ItemsSource = initDataView();
        }

        #region init Board Arrange
        /// <summary>
        /// Needs at least one board, since the first element of each sorted copy is read without a
        /// check. Two copies of the board list are insertion-sorted: listX ends with larger CenterY
        /// first and ties by smaller CenterX, listY with smaller CenterX first and ties by larger
        /// CenterY.
        /// </summary>
        private void initBoardsList()
        {
            PlxBoardViewModel[] listX = _plxFile.Panel.Boards.ToArray();
            PlxBoardViewModel[] listY = _plxFile.Panel.Boards.ToArray();
            //sort the boards by Y pos firstly
            for (int i = 1; i < listX.Length; i++)
            {
                // A board moves ahead while its CenterY is at least its neighbour's; on equal
                // CenterY it swaps only if its CenterX is not larger.
                for (int j = i; j > 0 && listX[j].BoardBound.CenterY >= listX[j - 1].BoardBound.CenterY; j--)
                {
                    if (listX[j].BoardBound.CenterY != listX[j - 1].BoardBound.CenterY
                        || listX[j].BoardBound.CenterX <= listX[j - 1].BoardBound.CenterX)
                    {
                        var temp = listX[j];
                        listX[j] = listX[j - 1];
                        listX[j - 1] = temp;
                    }
                }
                //sort the boards by X pos firstly
                for (int j = i; j > 0 && listY[j].BoardBound.CenterX <= listY[j - 1].BoardBound.CenterX; j--)
                {
                    if (listY[j].BoardBound.CenterX != listY[j - 1].BoardBound.CenterX
                        || listY[j].BoardBound.CenterY >= listY[j - 1].BoardBound.CenterY)
                    {
                        var temp = listY[j];
                        listY[j] = listY[j - 1];
                        listY[j - 1] = temp;
                    }
                }
            }
            // think the board bound less than 0.5 unit part is the same row or column. 
            List<List<PlxBoardViewModel>> rowList = new List<List<PlxBoardViewModel>>();
            List<List<PlxBoardViewModel>> colList = new List<List<PlxBoardViewModel>>();
            int currentRow = 0;
            int currentCol = 0;
            // Row and column grouping start from the first board of each sorted copy, and that
            // board's size sets the first tolerance.
            int currentColX = listY[0].BoardBound.CenterX;
            int currentRowY = listX[0].BoardBound.CenterY;
            int currentRowHeight = listY[0].BoardBound.Height;
            int currentRowWidth = listY[0].BoardBound.Width;
            rowList.Add(new List<PlxBoardViewModel> { listX[0] });
            colList.Add(new List<PlxBoardViewModel> { listY[0] });
            for (int i = 1; i < listX.Length; i++)
            {
                // With percentage 0.5 a board opens a new row once its centre lies more than half
                // the current row's height below the row's CenterY: for CenterY 1000 and height
                // 200 the limit is 900, so 950 joins the row and 850 opens a new one.
                if (listX[i].BoardBound.CenterY < currentRowY + (-currentRowHeight * (1 - percentage)))
                {
                    // need to start a new row
                    rowList.Add(new List<PlxBoardViewModel>());
                    currentRow = rowList.Count - 1;
                    rowList[currentRow].Add(listX[i]);
                    currentRowY = listX[i].BoardBound.CenterY;
                    currentRowHeight = listX[i].BoardBound.Height;
                }
                else
                {
                    // Inside the band insertRow can still push the board to the next row when it
                    // sits over a board already in this row.
                    insertRow(ref currentRow, rowList, listX[i]);
                }
                // Columns use the same rule on X with the current column's width: CenterX 100 and
                // width 80 give a limit of 140.
                if (listY[i].BoardBound.CenterX > currentColX + currentRowWidth * (1 - percentage))
                {
                    colList.Add(new List<PlxBoardViewModel>());
                    currentCol = colList.Count - 1;
                    colList[currentCol].Add(listY[i]);
                    currentColX = listY[i].BoardBound.CenterX;
                    currentRowWidth = listY[i].BoardBound.Width;
                }
                else
                {
                    insertCol(ref currentCol, colList, listY[i]);
                }
            }
            // Shifts boards right with nulls until each sits at the index of the column that holds
            // it, then pads the row to the column count. With three columns and a row holding only
            // B from column 2: index 0 gives [null, B], index 1 gives [null, null, B], and the
            // loop stops at three entries.
            for (int i = 0; i < rowList.Count; i++)
            {
                int index = 0;
                while (rowList[i].Count < colList.Count)
                {
                    if (index == rowList[i].Count)
                    {
                        // Appends a null once every board in the row has been checked, filling the
                        // row up to the column count.
                        rowList[i].Add(null);
                    }
                    for (int j = 0; j < colList.Count; j++)
                    {
                        if (colList[j].Contains(rowList[i][index]))
                        {
                            // A board whose column is at or before its position is left where it
                            // is.
                            if (j <= index)
                            {
                                break;
                            }
                            // Inserts a null before the board so it moves one slot right; it is
                            // checked again at the next index.
                            var subList = rowList[i].GetRange(index, rowList[i].Count - index);
                            rowList[i].RemoveRange(index, rowList[i].Count - index);
                            rowList[i].Add(null);
                            rowList[i].AddRange(subList);
                        }
                    }
                    index++;
                }


            }

            // Rows become the outer array, and _boards[0].Length is used elsewhere as the column
            // count.
            _boards = new PlxBoardViewModel[rowList.Count][];
            for (int i = 0; i < rowList.Count; i++)
            {
                _boards[i] = rowList[i].ToArray();
            }
        }

        /// <summary>
        /// Places a board that fell inside the current row's band. If its CenterX lies within half
        /// a width of a board already in the row and the vertical gap exceeds the horizontal one,
        /// it goes into the next row, which is created at the end if none exists; otherwise it is
        /// inserted into the current row in X order. rowNo itself is not changed.
        /// </summary>
        private void insertRow(ref int rowNo, List<List<PlxBoardViewModel>> lists, PlxBoardViewModel item)
        {
            bool isFound = false;
            var list = lists[rowNo];
            for (int j = 0; j < list.Count; j++)
            {
                if (item.BoardBound.CenterX <= list[j].BoardBound.CenterX + list[j].BoardBound.Width * (1 - percentage)
                    && item.BoardBound.CenterX > list[j].BoardBound.CenterX - list[j].BoardBound.Width * (1 - percentage))
                {
                    // make sure not points too close
                    if (Math.Abs(item.BoardBound.CenterX - list[j].BoardBound.CenterX) > Math.Abs(item.BoardBound.CenterY - list[j].BoardBound.CenterY))
                    {
                        // The horizontal gap dominates, so the board stays in the current row.
                        break;
                    }
                    isFound = true;
                    List<PlxBoardViewModel> kk = new List<PlxBoardViewModel>();
                    // the next row
                    if (lists.Count > rowNo + 1)
                    {
                        kk = lists[rowNo + 1];
                        insertRow(kk, item);
                        break;
                    }
                    kk.Add(item);
                    lists.Add(kk);
                    break;
                }
            }
            if (!isFound)
            {
                insertRow((lists[rowNo]), item);
            }
        }
        /// <summary>
        /// insert into the same Y pos list.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="item"></param>
        private void insertRow(List<PlxBoardViewModel> list, PlxBoardViewModel item)
        {
            // Scans from the end and inserts after the last board with a smaller CenterX, keeping
            // the row in ascending X; an equal X goes in front. For X values 10, 30, 50 and a
            // board at 40, i = 2 matches and the row becomes 10, 30, 40, 50.
            for (int i = list.Count; i >= 0; i--)
            {
                if (i == 0)
                {
                    var subList = list.GetRange(i, list.Count - (i));
                    list.Clear();
                    list.Add(item);
                    list.AddRange(subList);
                    break;
                }
                else if (item.BoardBound.CenterX > list[i - 1].BoardBound.CenterX)
                {
                    if (i == list.Count)
                    {
                        list.Add(item);
                        break;
                    }
                    var subList = list.GetRange(i, list.Count - (i));
                    list.RemoveRange(i, list.Count - (i));
                    list.Add(item);
                    list.AddRange(subList);
                    break;
                }
            }
        }
        /// <summary>
        /// Counterpart of insertRow for columns: a board within half a height of one already in the
        /// column, whose horizontal gap exceeds the vertical one, moves to the next column or a new
        /// one; otherwise it joins this column in descending CenterY order.
        /// </summary>
        private void insertCol(ref int colNo, List<List<PlxBoardViewModel>> lists, PlxBoardViewModel item)
        {
            bool isFound = false;
            var list = lists[colNo];
            for (int j = 0; j < list.Count; j++)
            {
                if (item.BoardBound.CenterY >= list[j].BoardBound.CenterY + (0 - list[j].BoardBound.Height * (1 - percentage))
                     && item.BoardBound.CenterY < list[j].BoardBound.CenterY - (0 - list[j].BoardBound.Height * (1 - percentage)))
                {
                    // make sure not points too close
                    if (Math.Abs(item.BoardBound.CenterX - list[j].BoardBound.CenterX) <= Math.Abs(item.BoardBound.CenterY - list[j].BoardBound.CenterY))
                    {
                        break;
                    }
                    isFound = true;
                    if (lists.Count > colNo + 1)
                    {
                        var kk = lists[colNo + 1];
                        insertCol(kk, item);
                        break;
                    }
                    lists.Add(new List<PlxBoardViewModel> { item });
                    break;
                }
            }
            if (!isFound)
            {
                insertCol((list), item);
            }
        }
        /// <summary>
        /// Inserts after the last board with a larger CenterY, so the column runs from largest to
        /// smallest Y; at i = 0 the board goes to the front.
        /// </summary>
        private void insertCol(List<PlxBoardViewModel> list, PlxBoardViewModel item)
        {
            for (int i = list.Count; i >= 0; i--)
            {
                if (i == 0)
                {
                    var subList = list.GetRange(i, list.Count - (i));
                    list.Clear();
                    list.Add(item);
                    list.AddRange(subList);
                    break;
                }
                else if (item.BoardBound.CenterY < list[i - 1].BoardBound.CenterY)
                {
                    if (i == list.Count)
                    {
                        list.Add(item);
                        break;
                    }
                    var subList = list.GetRange(i, list.Count - (i));
                    list.RemoveRange(i, list.Count - (i));
                    list.Add(item);
                    list.AddRange(subList);
                    break;
                }
            }
        }

        /// <summary>
        /// The right-hand corners take their column from row 0, so every row is assumed to be as
        /// long as row 0.
        /// </summary>
        private void initPoint()
        {
            topLeft = new Point(0, 0);
            btmLeft = new Point(0, _boards.Length - 1);
            topRight = new Point(_boards[0].Length - 1, 0);
            btmRight = new Point(_boards[0].Length - 1, _boards.Length - 1);
        }

        #endregion

        #region Select Pattern

        /// <summary>
        /// Maps a pattern number to walk settings: 1 to 8 walk along rows and 9 to 16 down columns;
        /// in each group the pairs start at top-left, top-right, bottom-left and bottom-right, odd
        /// numbers restart each line from the start side and even numbers reverse direction on each
        /// line. Any other number behaves like 1.
        /// </summary>
        private void PatternLibraryList(int pattern)
        {
            bool isRight;
            bool isBottom;
            bool isContinuous;
            bool isHorizontal;
            Point start = topLeft;
            switch (pattern)
            {
                case 1:
                    start = topLeft;
                    isBottom = true;
                    isRight = true;
                    isContinuous = false;
                    isHorizontal = true;
                    break;
                case 2:
                    start = topLeft;
                    isBottom = true;
                    isRight = true;
                    isContinuous = true;
                    isHorizontal = true;
                    break;
                case 3:
                    start = topRight;
                    isBottom = true;
                    isRight = false;
                    isContinuous = false;
                    isHorizontal = true;
                    break;
                case 4:
                    start = topRight;
                    isBottom = true;
                    isRight = false;
                    isContinuous = true;
                    isHorizontal = true;
                    break;
                case 5:
                    start = btmLeft;
                    isBottom = false;
                    isRight = true;
                    isContinuous = false;
                    isHorizontal = true;
                    break;
                case 6:
                    start = btmLeft;
                    isBottom = false;
                    isRight = true;
                    isContinuous = true;
                    isHorizontal = true;
                    break;
                case 7:
                    start = btmRight;
                    isBottom = false;
                    isRight = false;
                    isContinuous = false;
                    isHorizontal = true;
                    break;
                case 8:
                    start = btmRight;
                    isBottom = false;
                    isRight = false;
                    isContinuous = true;
                    isHorizontal = true;
                    break;
                case 9:
                    start = topLeft;
                    isBottom = true;
                    isRight = true;
                    isContinuous = false;
                    isHorizontal = false;
                    break;
                case 10:
                    start = topLeft;
                    isBottom = true;
                    isRight = true;
                    isContinuous = true;
                    isHorizontal = false;
                    break;
                case 11:
                    start = topRight;
                    isBottom = true;
                    isRight = false;
                    isContinuous = false;
                    isHorizontal = false;
                    break;
                case 12:
                    start = topRight;
                    isBottom = true;
                    isRight = false;
                    isContinuous = true;
                    isHorizontal = false;
                    break;
                case 13:
                    start = btmLeft;
                    isBottom = false;
                    isRight = true;
                    isContinuous = false;
                    isHorizontal = false;
                    break;
                case 14:
                    start = btmLeft;
                    isBottom = false;
                    isRight = true;
                    isContinuous = true;
                    isHorizontal = false;
                    break;
                case 15:
                    start = btmRight;
                    isBottom = false;
                    isRight = false;
                    isContinuous = false;
                    isHorizontal = false;
                    break;
                case 16:
                    start = btmRight;
                    isBottom = false;
                    isRight = false;
                    isContinuous = true;
                    isHorizontal = false;
                    break;
                default:
                    start = topLeft;
                    isBottom = true;
                    isRight = true;
                    isContinuous = false;
                    isHorizontal = true;
                    break;
            }

            PatternLibrary(start, isRight, isBottom, isContinuous, isHorizontal);
        }

        /// <summary>
        /// Walks the grid from startPoint one cell at a time and gives each non-null cell the next
        /// board number, writing that board to Boards[boardIndex] and stamping boardIndex + 1 on
        /// its components and fiducials. The loop stops only once Boards.Count boards are placed,
        /// so the grid must hold every board.
        /// </summary>
        private void PatternLibrary(Point startPoint, bool isRight, bool isBottom, bool isContinuous, bool isHorizontal)
        {
            int colIndex = (int)startPoint.X;
            int rowIndex = (int)startPoint.Y;
            int boardIndex = 0;

            // rowOffset counts the cells visited in the current row during a row walk and
            // colOffset those in the current column during a column walk; both start at 1.
            int colOffset = 1;
            int rowOffset = 1;

            int xLength = _boards[0].Length;
            int yLength = _boards.Length;

            int right = isRight ? 1 : -1;
            int bottom = isBottom ? 1 : -1;

            while (boardIndex < _plxFile.Panel.Boards.Count)
            {
                if (_boards[rowIndex][colIndex] != null)
                {

                    // Overwriting the list entry loses no board, because _boards still holds every
                    // board reference.
                    _plxFile.Panel.Boards[boardIndex] = _boards[rowIndex][colIndex];
                    if (_plxFile.Panel.Boards[boardIndex].Components != null)
                    {
                        for (int i = _plxFile.Panel.Boards[boardIndex].Components.Count, j = 0; j < i; j++)
                        {
                            _plxFile.Panel.Boards[boardIndex].Components[j].BoardId = boardIndex + 1;
                        }
                    }
                    if (_plxFile.Panel.Boards[boardIndex].Fiducials != null)
                    {
                        for (int i = _plxFile.Panel.Boards[boardIndex].Fiducials.Count, j = 0; j < i; j++)
                        {
                            _plxFile.Panel.Boards[boardIndex].Fiducials[j].BoardId = boardIndex + 1;
                        }
                    }
                    boardIndex++;
                }
                #region to Change the XY array

                if (isHorizontal)
                {
                    // After xLength cells the walk moves one row in the bottom direction. For 2
                    // rows by 3 columns, as (row, column), pattern 2 visits (0,0), (0,1), (0,2),
                    // then flips right and visits (1,2), (1,1), (1,0); pattern 1 instead resets to
                    // column 0 and visits (1,0), (1,1), (1,2).
                    if (rowOffset >= xLength)
                    {
                        if (isContinuous)
                            right = -right;
                        else
                            colIndex = (int)startPoint.X;
                        rowIndex += bottom;
                        rowOffset = 1;
                    }
                    else
                    {
                        colIndex += right;
                        rowOffset++;
                    }
                }
                else
                {
                    // Column walks mirror this: after yLength cells the column moves by right, and
                    // the row either flips direction or returns to the start row.
                    if (colOffset >= yLength)
                    {
                        if (isContinuous)
                            bottom = -bottom;
                        else
                            rowIndex = (int)startPoint.Y;
                        colIndex += right;
                        colOffset = 1;
                    }
                    else
                    {
                        rowIndex += bottom;
                        colOffset++;
                    }
                }
                #endregion
            }

        }
        #endregion

        #region Button Click Event
        #region button Pattern Event
        /// <summary>
        /// Each pattern button reorders the board list at once and closes the window; no validation
        /// step is involved.
        /// </summary>
        private void Button_Pattern1_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(1);
            this.Close();
        }

        private void Button_Pattern2_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(2);
            this.Close();

        }

        private void Button_Pattern3_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(3);
            this.Close();

        }

        private void Button_Pattern4_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(4);
            this.Close();
        }

        private void Button_Pattern5_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(5);
            this.Close();
        }

        private void Button_Pattern6_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(6);
            this.Close();

        }

        private void Button_Pattern7_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(7);
            this.Close();

        }

        private void Button_Pattern8_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(8);
            this.Close();
        }

        private void Button_Pattern9_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(9);
            this.Close();
        }

        private void Button_Pattern10_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(10);
            this.Close();
        }

        private void Button_Pattern11_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(11);
            this.Close();
        }

        private void Button_Pattern12_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(12);
            this.Close();
        }

        private void Button_Pattern13_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(13);
            this.Close();
        }

        private void Button_Pattern14_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(14);
            this.Close();
        }

        private void Button_Pattern15_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(15);
            this.Close();
        }

        private void Button_Pattern16_Click(object sender, RoutedEventArgs e)
        {
            PatternLibraryList(16);
            this.Close();
        }
        #endregion

        /// <summary>
        /// Writes back and closes only when validation passes; otherwise the errors are shown and
        /// the window stays open.
        /// </summary>
        private void Button_Manual_Click(object sender, RoutedEventArgs e)
        {
            if (validateRepeat())
            {
                updatePlxFile();
                this.Close();
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Rebuilds the grid from _boards and the board list's current order, dropping typed edits;
        /// in this window Boards changes only on submit or a pattern.
        /// </summary>
        private void Button_Reset_Click(object sender, RoutedEventArgs e)
        {
            BoardGrid.ItemsSource = initDataView();
        }

        #endregion

        #region validate and Update Plx value

        #region init DataView

        /// <summary>
        /// Builds the editable table: a Row_No column plus Column_1 to Column_n, n being the length
        /// of row 0, all typed as strings. Each cell holds the board's 1-based position in Boards,
        /// or 0 for an empty slot, so a board at Boards[4] shows 5.
        /// </summary>
        private DataView initDataView()
        {
            System.Data.DataTable dtboard = new System.Data.DataTable("board");
            System.Data.DataColumn dc;
            dc = dtboard.Columns.Add("Row_No", Type.GetType("System.String"));

            for (int i = 1; i <= _boards[0].Length; i++)
            {
                dc = dtboard.Columns.Add("Column_" + i, Type.GetType("System.String"));
            }

            DataRow dr;

            for (int i = 0; i < _boards.Length; i++)
            {
                dr = dtboard.NewRow();
                dr["Row_No"] = i + 1;

                for (int j = 0; j < _boards[i].Count(); j++)
                {
                    if (_boards[i][j] != null)
                    {
                        dr["Column_" + (j + 1)] = _plxFile.Panel.Boards.IndexOf(_boards[i][j]) + 1;
                    }
                    else
                    {
                        dr["Column_" + (j + 1)] = 0;
                    }
                }

                dtboard.Rows.Add(dr);
            }
            return new DataView(dtboard);
        }
        #endregion
        #region validate
        /// <summary>
        /// make sure there are no repeat number
        /// </summary>
        /// <returns></returns>
        private bool validateRepeat()
        {
            // Rules for each cell: column 0 (Row_No) is skipped, and each value must be a whole
            // number from 0 to Boards.Count. 0 marks an empty slot and may repeat there, but a
            // board's slot needs a number from 1 to Boards.Count, and any such number may appear
            // only once, so every board gets one position. All problems are gathered into one
            // message rather than stopping at the first.
            DataView view = (DataView)this.BoardGrid.ItemsSource;
            List<int> boardNoList = new List<int>();
            bool isWrong = false;
            // row pairs each view row with _boards[row], and cell index i maps to grid column i -
            // 1.
            int row = 0;
            string strError = "";
            foreach (DataRowView dataRowView in view)
            {
                // the first cell is the row No, we ignor that.
                // get all data array.
                var o = dataRowView.Row.ItemArray;
                for (int i = 1; i < o.Length; i++)
                {
                    int num = 0;
                    try
                    {
                        // A non-numeric entry throws FormatException and is reported with message6
                        // in place of a value.
                        num = Convert.ToInt32(o[i]);
                        // out of the boards count; 0 only fits a slot that holds no board
                        if (num > _plxFile.Panel.Boards.Count() || num < 0
                            || (num == 0 && i - 1 < _boards[row].Length && _boards[row][i - 1] != null))
                        {
                            // i is the 1-based column number, because index 0 holds Row_No.
                            strError += (message1 + (row + 1) + message2 + i + message3 + num + message4 + Environment.NewLine);
                            isWrong = true;
                        }
                        // repeat number
                        if (boardNoList.Contains(num))
                        {
                            strError += (message1 + (row + 1) + message2 + i + message3 + num + message5 + Environment.NewLine);
                            isWrong = true;
                        }
                        else
                        {
                            if (num != 0)
                            {
                                boardNoList.Add(num);
                            }
                        }
                    }
                    catch (FormatException ex)
                    {
                        strError += (message1 + (row + 1) + message2 + i + message6 + Environment.NewLine);
                        isWrong = true;
                    }
                }
                row++;
            }

            if (isWrong)
            {
                MessageBox.Show(strError, message7, MessageBoxButton.OK);
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        #region updatePlx data
        /// <summary>
        /// Relies on validateRepeat having passed: each nonzero cell puts the board at that grid
        /// slot into Boards[number - 1]. For the first row's Column_3 holding 4, _boards[0][2]
        /// becomes Boards[3].
        /// </summary>
        private void updatePlxFile()
        {
            DataView view = (DataView)this.BoardGrid.ItemsSource;
            int row = 0;
            foreach (DataRowView dataRowView in view)
            {
                // the first cell is the row No, we ignor that.
                // get all data array.
                var o = dataRowView.Row.ItemArray;
                for (int i = 1; i < o.Length; i++)
                {
                    int boardNo = Convert.ToInt32(o[i]);
                    if (boardNo != 0)
                    {
                        _plxFile.Panel.Boards[boardNo - 1] = _boards[row][i - 1];
                    }
                }
                row++;
            }
            // As with the patterns, each board's components and fiducials take its new number.
            for (int boardIndex = 0; boardIndex < _plxFile.Panel.Boards.Count; boardIndex++)
            {
                // ForEach runs at once inside the loop, so each lambda reads the current
                // boardIndex.
                _plxFile.Panel.Boards[boardIndex].Components.ForEach(c => c.BoardId = boardIndex + 1);
                _plxFile.Panel.Boards[boardIndex].Fiducials.ForEach(f => f.BoardId = boardIndex + 1);
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// disable the empty cell
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BoardGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            Style style = new Style();
            style.TargetType = (typeof(DataGridCell));
            DataTrigger dt5 = new DataTrigger();
            Binding bind3 = new Binding();
            bind3.Path = new PropertyPath(e.PropertyName);
            bind3.Mode = BindingMode.OneWay;
            dt5.Binding = bind3;
            dt5.Value = "0";
            Setter setter4 = new Setter(DataGridCell.IsEnabledProperty, false);
            dt5.Setters.Add(setter4);
            style.Triggers.Add(dt5);
            e.Column.CellStyle = style;
        }
    }
}
