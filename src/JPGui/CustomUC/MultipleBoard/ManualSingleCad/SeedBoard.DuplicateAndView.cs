/*
 * Duplicates the selected seed boards into a grid of copies, saves the PLX file, and runs the
 * viewport: mode buttons, zoom, pan, go-to-origin, the coordinate readout and click selection. For
 * duplication, the user gives a row and column count and then locates one element on the last
 * copy. The element's gantry position is mapped into CAD through _affineMatrix, and its offset
 * from the same element on the seed board is split into a per-step pitch. Each copy is a clone of
 * a board in locateBoard.DuplicateBoards, shifted by whole pitch steps and registered in the
 * shared component, fiducial and display lists. After that the panel and coordinate-system bounds
 * are recomputed and the whole panel is redrawn. The view handlers share _coorSys, whose offset,
 * reference point and move ratio convert screen points to map points, and after a view change they
 * refresh pen thickness, the visible refdes set and the brush viewbox.
 */
namespace JPGui.CustomUC.MultipleBoard.ManualSingleCad
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    using JPBusinessLayer.Imaging;
    using JPBusinessLayerM.Application;
    using JPBusinessLayerM.Core;
    using JPBusinessLayerM.Plx;

    /// <summary>
    /// Interaction logic for SeedBoard.xaml.
    /// </summary>
    public partial class SeedBoard : UserControl, IWizardWindow
    {
        /// <summary>
        /// Seed Board on Duplicate button handler. include calculate 
        /// </summary>
        /// <param name="sender">Button</param>
        /// <param name="e">Event Argument</param>
        private void OnButtonClick_DuplicateBoard(object sender, RoutedEventArgs e)
        {
            // Duplication needs the gantry-to-CAD transform. Without it the user sees message9 and
            // the handler returns before the debug log file is opened.
            if (null == _affineMatrix)
            {
                MessageBox.Show(this.message9);
                return;
            }

            // log data for debugging
            FileStream tmpFis = new FileStream(ConfigReader.Instance.Config.LogFilePath, FileMode.Create);
            // The log file at the configured path is created anew on each click, because
            // FileMode.Create truncates it, so it holds only the latest attempt. On the normal
            // path it is flushed and closed at the end of the handler, whichever branch ran.
            StreamWriter tmpSw = new StreamWriter(tmpFis);

            // At least one board must be selected (see the left-button-up handler); otherwise
            // message7 is shown and only the empty log is written.
            if (_selectedBoards != null && _selectedBoards.Count > 0)
            {
                BoardDuplicate duplicateBoardRow = new BoardDuplicate();
                // The dialog is modal, so Row and Column are read only after it closes. Nothing
                // here checks them: with both at 1 or less no layout branch creates boards, but
                // the redraw below still runs when an element was located.
                duplicateBoardRow.ShowDialog();
                int row = duplicateBoardRow.Row;
                int column = duplicateBoardRow.Column;

                // The locate dialog gets the panel bound and the selected boards. Its instruction
                // text is the row and column joined by a space, for example "3 2".
                LocateBoard locateBoard = new LocateBoard(_plxFile.Panel.PanelBound, _selectedBoards);
                locateBoard.SetInstruction(row + " " + column);
                // Exactly one mapped element is requested. The count check below continues only
                // when the dialog returns one, so mapping none skips both the duplication and the
                // redraw.
                locateBoard.SetMinMaxComponent(1, 1);
                locateBoard.ShowDialog();

                // The flag stays raised for the whole duplication and the full redraw, and is
                // lowered only after both are done.
                this._ignoreComponentPropChanged = true;

                if (locateBoard.MapComponents.Count == 1)
                {
                    // There are three layouts: a grid when both counts exceed 1, a single column
                    // when only row does, and a single row when only column does. Each branch
                    // divides only by a count minus 1 that is at least 1, so no division by zero
                    // happens.
                    if (row > 1 && column > 1)
                    {
                        // The located element's gantry position, mapped into CAD coordinates. The
                        // matching element on the seed board still holds its CAD position, so the
                        // difference between the two is the offset from the seed to the last copy.
                        var tmpDuplicateBoardComponentCadLocation =
                            _affineMatrix.Transform(
                                new Point(locateBoard.MapComponents[0].XGantry, locateBoard.MapComponents[0].YGantry));

                        // The matrix and both positions are logged the same way in each of the
                        // three layouts.
                        tmpSw.WriteLine("Affine R1C1:" + _affineMatrix.R1C1 + ", R1C2:" + _affineMatrix.R1C2 + ", R1C3:" + _affineMatrix.R1C3);
                        tmpSw.WriteLine("Affine R2C1:" + _affineMatrix.R2C1 + ", R2C2:" + _affineMatrix.R2C2 + ", R2C3:" + _affineMatrix.R2C3);
                        tmpSw.WriteLine("Affine R3C1:" + _affineMatrix.R3C1 + ", R3C2:" + _affineMatrix.R3C2 + ", R3C3:" + _affineMatrix.R3C3);
                        tmpSw.WriteLine("Before Locate: " + locateBoard.MapComponents[0].XGantry + ", " + locateBoard.MapComponents[0].YGantry);
                        tmpSw.WriteLine("After Locate: " + tmpDuplicateBoardComponentCadLocation.X + ", " + tmpDuplicateBoardComponentCadLocation.Y);

                        double pitchYPixel = 0;
                        double pitchXPixel = 0;
                        // The raw element's type picks the cast. Any other type leaves both
                        // pitches at 0, so every copy would land exactly on its seed board.
                        switch (locateBoard.MapComponents[0].RawElementType)
                        {
                            case MappedComponent.Type.Fiducial:
                                PlxFiducialViewModel locateFiducial = (PlxFiducialViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("fid.Y : " + locateFiducial.Y);
                                tmpSw.WriteLine("lastBoardComponentCadLocation.Y : " + tmpDuplicateBoardComponentCadLocation.Y);
                                tmpSw.WriteLine("Calculate Pitch using fiducial : " + locateFiducial.X + ", " + locateFiducial.Y);
                                // In the grid layout, both axes and their signs come straight from
                                // the plain X and Y differences of the located offset.
                                pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateFiducial.Y;
                                pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateFiducial.X;
                                break;
                            case MappedComponent.Type.Component:
                                PlxComponentViewModel locateComponent = (PlxComponentViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("comp.Y : " + locateComponent.Y);
                                tmpSw.WriteLine("lastBoardComponentCadLocation.Y : " + tmpDuplicateBoardComponentCadLocation.Y);
                                tmpSw.WriteLine("Calculate Pitch using component " + locateComponent.ReferenceDesignator + " : " + locateComponent.X + ", " + locateComponent.Y);
                                pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateComponent.Y;
                                pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateComponent.X;
                                break;
                        }

                        // The offset is split over the steps between the first and last copy. A Y
                        // offset of 3000 with row 4 gives a Y pitch of 1000; an X offset of 2500
                        // with column 2 gives an X pitch of 2500.
                        pitchYPixel = pitchYPixel / (row - 1);
                        pitchXPixel = pitchXPixel / (column - 1);
                        tmpSw.WriteLine("Calculated y pitch : " + pitchYPixel);
                        tmpSw.WriteLine("Calculated x pitch : " + pitchXPixel);

                        // create duplicate boards
                        for (int i = 0; i < row; i++)
                        {
                            // Every cell of the row-by-column grid is visited, including the seed
                            // cell, and each board in locateBoard.DuplicateBoards is copied into
                            // it.
                            for (int j = 0; j < column; j++)
                            {
                                // create duplicate boards
                                foreach (PlxBoardViewModel board in locateBoard.DuplicateBoards)
                                {
                                    // Cell (0, 0) is where the seed boards already sit, so it is
                                    // skipped. A 3 by 2 grid therefore yields 5 copies of each
                                    // board.
                                    if (i == 0 && j == 0)
                                    {
                                        continue;
                                    }

                                    // The id is read before this copy is added to Boards, so
                                    // copies get consecutive ids after the existing boards, for
                                    // example 5, 6 and 7 after four boards.
                                    int boardId = _plxFile.Panel.Boards.Count + 1;
                                    // Only the clone is shifted; the seed board keeps its
                                    // coordinates.
                                    PlxBoardViewModel newBoard = board.Clone();
                                    // The shift is pitch times index, truncated to int, instead of
                                    // a running sum, so rounding never builds up. A pitch of
                                    // 1333.4 gives 1333 at i = 1 and 2666 at i = 2.
                                    int shiftMachineY = (int)(pitchYPixel * i);
                                    int shiftMachineX = (int)(pitchXPixel * j);

                                    // for each duplicate boards
                                    if (newBoard.Components != null)
                                    {
                                        // components
                                        int count = newBoard.Components.Count;
                                        // Each component copy is shifted, given the new board id
                                        // and the next number, bounded, drawn, and then registered
                                        // in the shared lists.
                                        for (int k = 0; k < count; k++)
                                        {
                                            newBoard.Components[k].Y = newBoard.Components[k].Y + shiftMachineY;
                                            newBoard.Components[k].X = newBoard.Components[k].X + shiftMachineX;
                                            newBoard.Components[k].BoardId = boardId;
                                            // The number is read from the display list before the
                                            // add, so afterwards it equals the copy's 1-based
                                            // position in _allDisplayComponents.
                                            newBoard.Components[k].NumberId = _allDisplayComponents.Count + 1;
                                            // The bound must be computed before the copy is drawn;
                                            // its shapes are then added to the display lists below.
                                            _CalculateComponentBound(newBoard.Components[k]);
                                            _RedrawComponent(newBoard.Components[k]);

                                            // The geometry, orientation and refdes lists each get
                                            // exactly one entry per component, in the same order.
                                            // A shared index therefore links them, and
                                            // _ReloadRefDesTextDisplay relies on that.
                                            _allDisplayComponents.Add(newBoard.Components[k].DisplayGeometry);
                                            _allCacheComponentOrientations.Add(newBoard.Components[k].DisplayOrientation);
                                            // The copy gets its own new, empty refdes geometry
                                            // instead of whatever the clone carried, and that new
                                            // geometry is what gets cached.
                                            newBoard.Components[k].DisplayRefdes = new RectangleGeometry();
                                            _allCacheComponentRefdes.Add(newBoard.Components[k].DisplayRefdes);

                                            // The handler is attached only after the copy's
                                            // coordinates and ids are written, so those writes
                                            // cannot reach it through this subscription.
                                            newBoard.Components[k].PropertyChanged += _ComponentPropertyChangeEvent;
                                            // The copy also joins the flat list of all components.
                                            _allComponents.Add(newBoard.Components[k]);
                                        }
                                    }

                                    // Fiducial copies are shifted the same way. Their NumberId
                                    // follows _allLocalFiducials, which is numbered separately
                                    // from components.
                                    if (newBoard.Fiducials != null)
                                    {
                                        // fiducials
                                        int count = newBoard.Fiducials.Count;
                                        for (int k = 0; k < count; k++)
                                        {
                                            newBoard.Fiducials[k].Y = newBoard.Fiducials[k].Y + shiftMachineY;
                                            newBoard.Fiducials[k].X = newBoard.Fiducials[k].X + shiftMachineX;
                                            newBoard.Fiducials[k].NumberId = _allLocalFiducials.Count + 1;
                                            newBoard.Fiducials[k].BoardId = boardId;
                                            newBoard.Fiducials[k].PropertyChanged += _LocalFiducialPropertyChangeEvent;
                                            _allLocalFiducials.Add(newBoard.Fiducials[k]);
                                        }
                                    }

                                    // The board is added after its components and fiducials are
                                    // set, so the next copy's boardId counts this one.
                                    _plxFile.Panel.Boards.Add(newBoard);

                                    // recalculate duplicate board bound
                                    _CalculateBoardBound(newBoard);
                                }
                            }
                        }
                    }
                    else if (row > 1)
                    {
                        // In the row-only case both offsets are divided by the count; X stays 0
                        // without rotation.
                        var tmpDuplicateBoardComponentCadLocation =
                            _affineMatrix.Transform(
                                new Point(locateBoard.MapComponents[0].XGantry, locateBoard.MapComponents[0].YGantry));

                        tmpSw.WriteLine("Affine R1C1:" + _affineMatrix.R1C1 + ", R1C2:" + _affineMatrix.R1C2 + ", R1C3:" + _affineMatrix.R1C3);
                        tmpSw.WriteLine("Affine R2C1:" + _affineMatrix.R2C1 + ", R2C2:" + _affineMatrix.R2C2 + ", R2C3:" + _affineMatrix.R2C3);
                        tmpSw.WriteLine("Affine R3C1:" + _affineMatrix.R3C1 + ", R3C2:" + _affineMatrix.R3C2 + ", R3C3:" + _affineMatrix.R3C3);
                        tmpSw.WriteLine("Before Locate: " + locateBoard.MapComponents[0].XGantry + ", " + locateBoard.MapComponents[0].YGantry);
                        tmpSw.WriteLine("After Locate: " + tmpDuplicateBoardComponentCadLocation.X + ", " + tmpDuplicateBoardComponentCadLocation.Y);


                        double pitchYPixel = 0;
                        double pitchXPixel = 0;
                        switch (locateBoard.MapComponents[0].RawElementType)
                        {
                            case MappedComponent.Type.Fiducial:
                                PlxFiducialViewModel locateFiducial = (PlxFiducialViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("Calculate Pitch using fiducial : " + locateFiducial.X + ", " + locateFiducial.Y);
                                // With a rotated remap, the raw X and Y differences are used, and
                                // both are split per row below.
                                if (locateBoard.RotationAngle != 0)
                                {
                                    // adjusted for remapping rotation
                                    pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateFiducial.X;
                                    // Both differences come from the rotated remap, so each row
                                    // step can move the copy along X as well as Y.
                                    pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateFiducial.Y;
                                }
                                else
                                {
                                    // Without rotation only a Y pitch is set: the value
                                    // _CalculateEuclideanDistance returns for the two points, with
                                    // the mapped point truncated to int. The X pitch stays 0.
                                    pitchYPixel = _CalculateEuclideanDistance(
                                        new CartesianPoint(
                                            (int)tmpDuplicateBoardComponentCadLocation.X,
                                            (int)tmpDuplicateBoardComponentCadLocation.Y),
                                        new CartesianPoint(locateFiducial.X, locateFiducial.Y));

                                    // Y direction need to negate
                                    if ((locateFiducial.Y - tmpDuplicateBoardComponentCadLocation.Y) > 0)
                                    {
                                        // The sign follows the direction of the copies. When the
                                        // seed element's Y is above the located point, for example
                                        // seed Y 8000 and located Y 2000, the copies step downward
                                        // and the pitch becomes negative.
                                        pitchYPixel = -pitchYPixel;
                                    }
                                }

                                break;
                            case MappedComponent.Type.Component:
                                PlxComponentViewModel locateComponent = (PlxComponentViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("Calculate Pitch using component " + locateComponent.ReferenceDesignator + " : " + locateComponent.X + ", " + locateComponent.Y);
                                if (locateBoard.RotationAngle != 0)
                                {
                                    // adjusted for remapping rotation
                                    pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateComponent.X;
                                    pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateComponent.Y;
                                }
                                else
                                {
                                    pitchYPixel = _CalculateEuclideanDistance(
                                        new CartesianPoint(
                                            (int)tmpDuplicateBoardComponentCadLocation.X,
                                            (int)tmpDuplicateBoardComponentCadLocation.Y),
                                        new CartesianPoint(locateComponent.X, locateComponent.Y));

                                    // Y direction need to negate
                                    if ((locateComponent.Y - tmpDuplicateBoardComponentCadLocation.Y) > 0)
                                    {
                                        pitchYPixel = -pitchYPixel;
                                    }
                                }

                                break;
                        }

                        // Example: with row 5 and a Y pitch of -8000, each row step is -2000.
                        pitchYPixel = pitchYPixel / (row - 1);
                        pitchXPixel = pitchXPixel / (row - 1);
                        tmpSw.WriteLine("Calculated y pitch : " + pitchYPixel);

                        // create duplicate boards
                        for (int i = 1; i < row; i++)
                        {
                            // create duplicate boards
                            foreach (PlxBoardViewModel board in locateBoard.DuplicateBoards)
                            {

                                // Rows start at 1 because row 0 is the seed. With row 4, each
                                // board is copied three times, at 1, 2 and 3 pitches.
                                PlxBoardViewModel newBoard = board.Clone();
                                int boardId = _plxFile.Panel.Boards.Count + 1;
                                // As in the grid layout, the shift is index times pitch truncated
                                // to int, so no rounding builds up across rows.
                                int shiftMachineY = (int)(pitchYPixel * i);

                                // for each duplicate boards
                                if (newBoard.Components != null)
                                {
                                    // components
                                    int count = newBoard.Components.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        newBoard.Components[j].Y = newBoard.Components[j].Y + shiftMachineY;
                                        // pitchXPixel is scaled by the row index like Y, and it
                                        // stays 0 when there is
                                        // no rotation.
                                        newBoard.Components[j].X = newBoard.Components[j].X + (int)(pitchXPixel * i);
                                        newBoard.Components[j].BoardId = boardId;
                                        newBoard.Components[j].NumberId = _allDisplayComponents.Count + 1;

                                        // Registration is the same as in the grid layout, which
                                        // keeps the geometry, orientation and refdes lists
                                        // index-aligned.
                                        _CalculateComponentBound(newBoard.Components[j]);
                                        _RedrawComponent(newBoard.Components[j]);
                                        _allDisplayComponents.Add(newBoard.Components[j].DisplayGeometry);
                                        _allCacheComponentOrientations.Add(newBoard.Components[j].DisplayOrientation);
                                        newBoard.Components[j].DisplayRefdes = new RectangleGeometry();
                                        _allCacheComponentRefdes.Add(newBoard.Components[j].DisplayRefdes);

                                        newBoard.Components[j].PropertyChanged += _ComponentPropertyChangeEvent;
                                        _allComponents.Add(newBoard.Components[j]);
                                    }
                                }

                                if (newBoard.Fiducials != null)
                                {
                                    // fiducials
                                    int count = newBoard.Fiducials.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        newBoard.Fiducials[j].Y = newBoard.Fiducials[j].Y + shiftMachineY;
                                        newBoard.Fiducials[j].X = newBoard.Fiducials[j].X + (int)(pitchXPixel * i);
                                        // Fiducial numbering continues from the local fiducial
                                        // list, separately from the component numbers.
                                        newBoard.Fiducials[j].NumberId = _allLocalFiducials.Count + 1;
                                        newBoard.Fiducials[j].BoardId = boardId;
                                        newBoard.Fiducials[j].PropertyChanged += _LocalFiducialPropertyChangeEvent;
                                        _allLocalFiducials.Add(newBoard.Fiducials[j]);
                                    }
                                }

                                // Once this board is added, the next copy's boardId counts it.
                                _plxFile.Panel.Boards.Add(newBoard);

                                // recalculate duplicate board bound
                                _CalculateBoardBound(newBoard);
                            }
                        }
                    }
                    else if (column > 1)
                    {
                        // The single-row layout mirrors the single-column one with the axes
                        // swapped: copies step along X, and along Y only when there is rotation.
                        var tmpDuplicateBoardComponentCadLocation =
                            _affineMatrix.Transform(
                                new Point(locateBoard.MapComponents[0].XGantry, locateBoard.MapComponents[0].YGantry));

                        tmpSw.WriteLine("Affine R1C1:" + _affineMatrix.R1C1 + ", R1C2:" + _affineMatrix.R1C2 + ", R1C3:" + _affineMatrix.R1C3);
                        tmpSw.WriteLine("Affine R2C1:" + _affineMatrix.R2C1 + ", R2C2:" + _affineMatrix.R2C2 + ", R2C3:" + _affineMatrix.R2C3);
                        tmpSw.WriteLine("Affine R3C1:" + _affineMatrix.R3C1 + ", R3C2:" + _affineMatrix.R3C2 + ", R3C3:" + _affineMatrix.R3C3);
                        tmpSw.WriteLine("Before Locate: " + locateBoard.MapComponents[0].XGantry + ", " + locateBoard.MapComponents[0].YGantry);
                        tmpSw.WriteLine("After Locate: " + tmpDuplicateBoardComponentCadLocation.X + ", " + tmpDuplicateBoardComponentCadLocation.Y);

                        double pitchXPixel = 0;
                        double pitchYPixel = 0;
                        switch (locateBoard.MapComponents[0].RawElementType)
                        {
                            case MappedComponent.Type.Fiducial:
                                PlxFiducialViewModel locateFiducial = (PlxFiducialViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("Calculate Pitch using fiducial : " + locateFiducial.X + ", " + locateFiducial.Y);

                                if (locateBoard.RotationAngle != 0)
                                {
                                    // adjusted for remapping rotation
                                    pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateFiducial.Y;
                                    pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateFiducial.X;
                                }
                                else
                                {

                                    // Without rotation only an X pitch is set, from
                                    // _CalculateEuclideanDistance on the two points with the
                                    // mapped point truncated to int. The Y pitch stays 0.
                                    pitchXPixel = _CalculateEuclideanDistance(
                                        new CartesianPoint(
                                            (int)tmpDuplicateBoardComponentCadLocation.X,
                                            (int)tmpDuplicateBoardComponentCadLocation.Y),
                                        new CartesianPoint(locateFiducial.X, locateFiducial.Y));

                                    // X direction need to negate
                                    if ((locateFiducial.X - tmpDuplicateBoardComponentCadLocation.X) > 0)
                                    {
                                        // When the seed element's X is greater than the located X,
                                        // the copies lie to the left, so the pitch is made
                                        // negative.
                                        pitchXPixel = -pitchXPixel;
                                    }
                                }

                                break;
                            case MappedComponent.Type.Component:
                                PlxComponentViewModel locateComponent = (PlxComponentViewModel)locateBoard.MapComponents[0].RawElement;
                                tmpSw.WriteLine("Calculate Pitch using component " + locateComponent.ReferenceDesignator + " : " + locateComponent.X + ", " + locateComponent.Y);
                                if (locateBoard.RotationAngle != 0)
                                {
                                    // adjusted for remapping rotation
                                    pitchYPixel = tmpDuplicateBoardComponentCadLocation.Y - locateComponent.Y;
                                    pitchXPixel = tmpDuplicateBoardComponentCadLocation.X - locateComponent.X;
                                }
                                else
                                {

                                    pitchXPixel = _CalculateEuclideanDistance(
                                        new CartesianPoint(
                                            (int)tmpDuplicateBoardComponentCadLocation.X,
                                            (int)tmpDuplicateBoardComponentCadLocation.Y),
                                        new CartesianPoint(locateComponent.X, locateComponent.Y));

                                    // X direction need to negate
                                    if ((locateComponent.X - tmpDuplicateBoardComponentCadLocation.X) > 0)
                                    {
                                        pitchXPixel = -pitchXPixel;
                                    }
                                }

                                break;
                        }

                        // column is above 1 here; the Y offset is split per column and scaled
                        // like X.
                        pitchXPixel = pitchXPixel / (column - 1);
                        pitchYPixel = pitchYPixel / (column - 1);
                        tmpSw.WriteLine("Calculated x pitch : " + pitchXPixel);

                        // create duplicate boards
                        for (int i = 1; i < column; i++)
                        {
                            // create duplicate boards
                            foreach (PlxBoardViewModel board in locateBoard.DuplicateBoards)
                            {
                                // Columns start at 1 because column 0 is the seed; with column 3,
                                // each board is copied twice.
                                PlxBoardViewModel newBoard = board.Clone();

                                int boardId = _plxFile.Panel.Boards.Count + 1;
                                // The X shift is pitch times column index, truncated to int. A
                                // pitch of 2500.7 gives 2500 at i = 1 and 5001 at i = 2.
                                int shiftMachineX = (int)(pitchXPixel * i);

                                // for each duplicate boards
                                if (newBoard.Components != null)
                                {                                   
                                    // components
                                    int count = newBoard.Components.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        newBoard.Components[j].X = newBoard.Components[j].X + shiftMachineX;
                                        newBoard.Components[j].Y = newBoard.Components[j].Y + (int)(pitchYPixel * i);
                                        newBoard.Components[j].BoardId = boardId;
                                        newBoard.Components[j].NumberId = _allDisplayComponents.Count + 1;

                                        // Registration is the same as in the other layouts,
                                        // keeping the three display lists index-aligned.
                                        _CalculateComponentBound(newBoard.Components[j]);
                                        _RedrawComponent(newBoard.Components[j]);
                                        _allDisplayComponents.Add(newBoard.Components[j].DisplayGeometry);
                                        _allCacheComponentOrientations.Add(newBoard.Components[j].DisplayOrientation);
                                        newBoard.Components[j].DisplayRefdes = new RectangleGeometry();
                                        _allCacheComponentRefdes.Add(newBoard.Components[j].DisplayRefdes);

                                        newBoard.Components[j].PropertyChanged += _ComponentPropertyChangeEvent;
                                        _allComponents.Add(newBoard.Components[j]);
                                    }
                                }

                                if (newBoard.Fiducials != null)
                                {
                                    // fiducials
                                    int count = newBoard.Fiducials.Count;
                                    for (int j = 0; j < count; j++)
                                    {
                                        newBoard.Fiducials[j].X = newBoard.Fiducials[j].X + shiftMachineX;
                                        newBoard.Fiducials[j].Y = newBoard.Fiducials[j].Y + (int)(pitchYPixel * i);
                                        newBoard.Fiducials[j].NumberId = _allLocalFiducials.Count + 1;
                                        newBoard.Fiducials[j].BoardId = boardId;
                                        newBoard.Fiducials[j].PropertyChanged += _LocalFiducialPropertyChangeEvent;
                                        _allLocalFiducials.Add(newBoard.Fiducials[j]);
                                    }
                                }

                                // recalculate duplicate board bound
                                _CalculateBoardBound(newBoard);

                                // In this layout the board bound is computed before the add. The
                                // next copy's boardId still counts this board once it is added.
                                _plxFile.Panel.Boards.Add(newBoard);
                            }
                        }
                    }

                    // recalculate panel bound
                    _CalculatePanelBound(_plxFile.Panel);

                    // recalculate graphic bound and info
                    _CalculateCoordinateSysBound();

                    // After any layout, the bounds are rebuilt to cover the copies. Height is Top
                    // minus Bottom because Y grows upward in these bounds. For example, Left 0,
                    // Right 300000, Bottom 0 and Top 200000 with PixelPerMicron 0.1 give 30000 by
                    // 20000.
                    int width = _coorSysBound.Right - _coorSysBound.Left;
                    int height = _coorSysBound.Top - _coorSysBound.Bottom;
                    width = (int)(width * PixelPerMicron);
                    height = (int)(height * PixelPerMicron);

                    // The scaled bound is used as both the image size and the view size, fitted
                    // into the current size of displayRectangle, and the origin is redrawn in the
                    // new system.
                    _coorSys.InitCoordinateSystem(width, height, width, height, this.displayRectangle.ActualWidth, this.displayRectangle.ActualHeight);
                    _DrawOrigin();

                    // clear and draw panel
                    this._RedrawPanel(_plxFile.Panel);
                    // The global fiducial display list is rebuilt from the panel's own fiducials.
                    _allDisplayGlobalFiducials.Clear();
                    {
                        // global fiducial
                        if (this._plxFile.Panel.Fiducials != null)
                        {
                            for (int i = 0; i < this._plxFile.Panel.Fiducials.Count; i++)
                            {
                                PlxFiducialViewModel fiducial = this._plxFile.Panel.Fiducials[i];
                                this._RedrawFiducial(fiducial);
                                this._allDisplayGlobalFiducials.Add(fiducial.DisplayFiducial);
                            }
                        }

                        // clear and draw board
                        _allDisplayLocalFiducials.Clear();
                        // The board, board-number and local fiducial lists are emptied and
                        // refilled in board order. The component lists are not cleared here, so
                        // components are only redrawn, not added again.
                        _allDisplayBoards.Clear();
                        _allDisplayBoardsNo.Clear();

                        // do the commit and reload to make localFiducialDataGrid can reflect the latest fiducials
                        DataGrid_PlxLocalFiducial.CommitEdit();
                        // Committing and then refreshing makes the local fiducial grid show the
                        // fiducials added above.
                        DataGrid_PlxLocalFiducial.Items.Refresh();

                        for (int i = 0; i < _plxFile.Panel.Boards.Count; i++)
                        {
                            // The board index i sets the number that _RedrawBoardNo draws for this
                            // board.
                            PlxBoardViewModel board = _plxFile.Panel.Boards[i];

                            // board
                            this._RedrawBoard(board);
                            _allDisplayBoards.Add(board.DisplayGeometry);

                            // board text
                            this._RedrawBoardNo(board, i);
                            _allDisplayBoardsNo.Add(board.DisplayTextGeometry);

                            // components
                            if (board.Components != null)
                            {
                                int count = board.Components.Count;
                                for (int j = 0; j < count; j++)
                                {
                                    PlxComponentViewModel component = board.Components[j];
                                    this._RedrawComponent(component);
                                }
                            }

                            // fiducials
                            if (board.Fiducials != null)
                            {
                                int count = board.Fiducials.Count;
                                for (int j = 0; j < count; j++)
                                {
                                    PlxFiducialViewModel fiducial = board.Fiducials[j];
                                    this._RedrawFiducial(fiducial);
                                    // Local fiducials from every board, copies included, are
                                    // collected again in board order.
                                    _allDisplayLocalFiducials.Add(fiducial.DisplayFiducial);
                                }
                            }
                        }

                        // draw ruler
                        this._DrawRuller();

                        // draw line mouse pointer
                        this._DrawArrow();

                        // draw label inside arrow
                        _DrawArrowText();

                        // invalidate pen thickness
                        this._InvalidatePenThickness();

                        // invalidate refdes text
                        this._ReloadRefDesTextDisplay();

                        // re-take a snapshot for all display images
                        this._InvalidateDisplayImages();
                    }
                }

                // On this path the flag is lowered only after the redraw. When no board is
                // selected it is never touched.
                _ignoreComponentPropChanged = false;
            }
            else
            {
                MessageBox.Show(message7);
            }

            // log data for debugging
            tmpSw.Flush();
            // Flushing before closing writes any buffered log lines to the file.
            tmpFis.Close();
        }

        /// <summary>
        /// Uses the Windows Forms save dialog, limited to .plx files. On OK the whole _plxFile is
        /// written and the chosen path is reported; cancelling does nothing.
        /// </summary>
        private void OnButtonClick_SavePlx(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "PLX File|*.plx";
            saveFileDialog.Title = "Save as *.PLX file";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this._plxFile.SaveToFile(saveFileDialog.FileName);
                System.Windows.MessageBox.Show(this.message8 + saveFileDialog.FileName + ".");
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the drawing so keyboard input reaches it, and then the language texts
            // are set.
            displayRectangle.Focus();
            this.Set_Language();
        }

        /// <summary>
        /// Only Select and Pan are handled. The active button turns orange and the other button's
        /// local background is cleared so it returns to its styled look. Any other value leaves the
        /// mode unchanged.
        /// </summary>
        private void _SetMode(MODE mode)
        {
            switch (mode)
            {
                case MODE.Select:
                    _mode = MODE.Select;
                    Button_Select.Background = Brushes.Orange;
                    Button_Pan.ClearValue(Control.BackgroundProperty);
                    break;
                case MODE.Pan:
                    _mode = MODE.Pan;
                    Button_Pan.Background = Brushes.Orange;
                    Button_Select.ClearValue(Control.BackgroundProperty);
                    break;
            }
        }

        private void ButtonSelect_Click(object sender, RoutedEventArgs e)
        {
            _SetMode(MODE.Select);
        }

        private void ButtonPanView_Click(object sender, RoutedEventArgs e)
        {
            this._SetMode(MODE.Pan);
        }

        private void OnButtonClick_Zoom1to1(object sender, RoutedEventArgs e)
        {
            // After the 1:1 zoom, pens, the refdes set and the viewbox are refreshed in the same
            // order as after every other view change.
            _coorSys.ZoomInOriSize();

            // invalidate pen thickness
            this._InvalidatePenThickness();

            // invalidate refdes text
            this._ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_GoToOrigin(object sender, RoutedEventArgs e)
        {
            // With no board list there is nothing to go to.
            if (_plxFile.Panel.Boards == null)
            {
                return;
            }

            // The reference point's X is passed negated and its Y unchanged.
            _coorSys.GoToImage(-_coorSysReferencePt.X, _coorSysReferencePt.Y);

            // invalidate pen thickness
            this._InvalidatePenThickness();

            // invalidate refdes text
            this._ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void OnButtonClick_FitToScreen(object sender, RoutedEventArgs e)
        {
            // After fitting to the screen, the same three refreshes run as after 1:1 zoom.
            _coorSys.ZoomFitToScreen();

            // invalidate pen thickness
            _InvalidatePenThickness();

            // invalidate refdes text
            _ReloadRefDesTextDisplay();
            _InvalidateDisplayImages();
        }

        private void _ZoomInGraphic()
        {
            // The zoom centres on the mouse when it is in the display, otherwise on the display
            // centre. A position of 0 or less on either axis counts as outside; the right and
            // bottom edges are not checked.
            Point mousePos = Mouse.GetPosition(this.displayRectangle);

            Point centerPos;
            if (mousePos.X <= 0 || mousePos.Y <= 0)
            {
                centerPos = new Point(this.displayRectangle.ActualWidth * 0.5f, this.displayRectangle.ActualHeight * 0.5f);
            }
            else
            {
                centerPos = mousePos;
            }

            // The centre is converted to map coordinates because _coorSys zooms about a map point.
            this._ConvertToMapCoordinate(ref centerPos);

            MemoryStream stream = new MemoryStream(JPGui.Properties.Resources.Mouse_ZoomIn);
            // The zoom-in cursor is loaded from the embedded resource bytes.
            this.displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);

            _coorSys.ZoomIn(centerPos.X, centerPos.Y);
            // The viewbox is set directly here, with the same rectangle _InvalidateDisplayImages
            // would use.
            this.ComponentDrawingBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);

            // invalidate pen thickness
            this._InvalidatePenThickness();

            // invalidate refdes text
            this._ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomIn(object sender, RoutedEventArgs e)
        {
            this._ZoomInGraphic();
        }

        private void _ZoomOutGraphic()
        {
            // This mirrors _ZoomInGraphic, using the zoom-out cursor and ZoomOut, with the same
            // rule for choosing the centre.
            Point mousePos = Mouse.GetPosition(this.displayRectangle);

            Point centerPos;
            if (mousePos.X <= 0 || mousePos.Y <= 0)
            {
                centerPos = new Point(this.displayRectangle.ActualWidth * 0.5f, this.displayRectangle.ActualHeight * 0.5f);
            }
            else
            {
                centerPos = mousePos;
            }

            this._ConvertToMapCoordinate(ref centerPos);

            MemoryStream stream = new MemoryStream(JPGui.Properties.Resources.Mouse_ZoomOut);
            this.displayRectangle.Cursor = new System.Windows.Input.Cursor(stream);

            _coorSys.ZoomOut(centerPos.X, centerPos.Y);
            this.ComponentDrawingBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);

            // invalidate pen thickness
            this._InvalidatePenThickness();

            // invalidate refdes text
            this._ReloadRefDesTextDisplay();
        }

        private void OnButtonClick_ZoomOut(object sender, RoutedEventArgs e)
        {
            this._ZoomOutGraphic();
        }

        #region Mouse Event

        private void ViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The coordinate system follows the new viewport size, then pens and images are
            // redrawn to match.
            _coorSys.UpdateGridSize(displayRectangle.ActualWidth, displayRectangle.ActualHeight);
            _InvalidatePenThickness();
            _InvalidateDisplayImages();
        }

        private void onMouseMove_displayRectangle(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(displayRectangle);
            // Right-drag always pans; left-drag pans only in Pan mode. The first move after a load
            // has no previous position to pan from.
            if ((e.RightButton == MouseButtonState.Pressed && !_firstMouseMove) ||
                (e.LeftButton == MouseButtonState.Pressed && !_firstMouseMove && _mode == MODE.Pan))
            {
                // The pan delta is measured in screen pixels since the last move or button press.
                // _prevMouse is updated so the next move pans only the new distance.
                _coorSys.PanImage(mousePos.X - _prevMouse.X, mousePos.Y - _prevMouse.Y);
                _prevMouse = mousePos;
                _InvalidateDisplayImages();
            }
            else if (mousePos.X < _coorSys.CurImageRect.Left || mousePos.X > _coorSys.CurImageRect.Right ||
                     mousePos.Y < _coorSys.CurImageRect.Top || mousePos.Y > _coorSys.CurImageRect.Bottom)
            {
                // Outside the current image rectangle, the arrow cursor is shown and the X and Y
                // readout keeps its last values.
                displayRectangle.Cursor = Cursors.Arrow;
            }
            else
            {
                displayRectangle.Cursor = Cursors.Cross;
                // Pixels back to microns, shown in millimetres with Y growing upward.
                double x = _coorSys.OffsetX + (mousePos.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio + _coorSysReferencePt.X;
                double y = _coorSysReferencePt.Y - (_coorSys.OffsetY + (mousePos.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio);
                // Example: x 5000 with CameraResolution 10 reads as 50 mm (5000 × 10 × 0.001),
                // rounded to three decimals.
                TextBlock_XLoc.Text = "X = " + Math.Round(x * CameraResolution * 0.001, 3).ToString() + " mm";
                TextBlock_YLoc.Text = "Y = " + Math.Round(y * CameraResolution * 0.001, 3).ToString() + " mm";
            }
            // The flag is cleared after the first move in every branch, so panning starts from the
            // next move.
            _firstMouseMove = false;
        }

        private void OnMouseWheel_displayRectangle(object sender, MouseWheelEventArgs e)
        {
            // Zooms about the point under the mouse.
            if (e.Delta > 0)
            {
                _ZoomInGraphic();
            }
            else
            {
                _ZoomOutGraphic();
            }
        }

        private void OnMouseRightButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // Records where a right-drag pan starts and shows the move cursor.
            _prevMouse = e.GetPosition(displayRectangle);
            displayRectangle.Cursor = new Cursor(new MemoryStream(JPGui.Properties.Resources.Mouse_Move));
        }

        private void OnMouseRightButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // The visible refdes set is rebuilt once, when the right-drag pan ends, instead of on
            // every move.
            _ReloadRefDesTextDisplay();
        }

        private void OnMouseLeftButtonDown_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // Focus goes to the drawing so the key shortcuts reach it.
            displayRectangle.Focus();
            // This point is also where a left-drag pan starts in Pan mode.
            _prevMouse = e.GetPosition(displayRectangle);
            displayRectangle.Cursor = new Cursor(new MemoryStream(JPGui.Properties.Resources.Mouse_Move));
        }

        /// <summary>
        /// In Select mode a click on a component toggles it in the component selection; a click on
        /// a board off its components toggles the board in the board selection that Locate, Move,
        /// Duplicate, Rotate and Delete act on (Shift or Ctrl adds to it); a click off every board
        /// clears both.
        /// </summary>
        private void OnMouseLeftButtonUp_displayRectangle(object sender, MouseButtonEventArgs e)
        {
            // The cursor goes back to normal. In Pan mode the release only ends the pan and
            // refreshes the refdes set.
            displayRectangle.Cursor = new Cursor(new MemoryStream(JPGui.Properties.Resources.Mouse_Cursor));
            if (_mode == MODE.Pan)
            {
                _ReloadRefDesTextDisplay();
                return;
            }

            // Screen point to microns, Y growing upward.
            Point mousePos = e.GetPosition(displayRectangle);
            // This is the same screen-to-map conversion as the readout, then multiplied by
            // CameraResolution to match the board and component bounds. For example, a map X of
            // 5000 with resolution 10 becomes 50000.
            mousePos.X = (_coorSys.OffsetX + (mousePos.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio + _coorSysReferencePt.X) * CameraResolution;
            mousePos.Y = (_coorSysReferencePt.Y - (_coorSys.OffsetY + (mousePos.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio)) * CameraResolution;
            // Toggling needs Shift alone or Control alone; pressing both together counts as
            // neither.
            bool toggle = Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control;

            bool boardFound = false;
            // Every board under the point is handled, so boards that overlap there are each
            // toggled.
            foreach (PlxBoardViewModel board in _plxFile.Panel.Boards)
            {
                if (!_IsPointInRect(mousePos, board.BoardBound))
                {
                    continue;
                }
                boardFound = true;

                // The first component whose bound holds the point wins, and a component click
                // drops the board selection.
                PlxComponentViewModel component = board.Components.FirstOrDefault(c => _IsPointInRect(mousePos, c.ComponentBound));
                if (component != null)
                {
                    _selectedDisplayBoards.Clear();
                    _selectedBoards.Clear();
                    // Clicking a component that is already selected deselects it, both in the
                    // drawing and in the components grid.
                    if (_selectedDisplayComponents.Contains(component.DisplayGeometry))
                    {
                        _selectedDisplayComponents.Remove(component.DisplayGeometry);
                        DataGrid_PlxComponents.SelectedItems.Remove(component);
                    }
                    else
                    {
                        if (!toggle)
                        {
                            _selectedDisplayComponents.Clear();
                            DataGrid_PlxComponents.SelectedItems.Clear();
                        }
                        _selectedDisplayComponents.Add(component.DisplayGeometry);
                        DataGrid_PlxComponents.SelectedItems.Add(component);
                    }
                    // When a component was hit, the board itself is not toggled.
                    continue;
                }

                // Clicking a board away from its components drops the component selection.
                _selectedDisplayComponents.Clear();
                DataGrid_PlxComponents.SelectedItems.Clear();
                if (_selectedBoards.Contains(board))
                {
                    _selectedDisplayBoards.Remove(board.DisplayGeometry);
                    _selectedBoards.Remove(board);
                }
                else
                {
                    if (!toggle)
                    {
                        _selectedDisplayBoards.Clear();
                        _selectedBoards.Clear();
                    }
                    _selectedDisplayBoards.Add(board.DisplayGeometry);
                    _selectedBoards.Add(board);
                }
            }

            // A click on empty panel area clears both selections, in the drawing and in the grid.
            if (!boardFound)
            {
                _selectedDisplayBoards.Clear();
                _selectedBoards.Clear();
                _selectedDisplayComponents.Clear();
                DataGrid_PlxComponents.SelectedItems.Clear();
            }
        }

        #endregion

        #region UI related methods

        private void _InvalidateDisplayImages()
        {
            // The brush shows the map region at the current offset and size, so every drawing
            // painted through it follows the view.
            ComponentDrawingBrush.Viewbox = new Rect(_coorSys.OffsetX, _coorSys.OffsetY, _coorSys.CurWidth, _coorSys.CurHeight);
        }

        /// <summary>
        /// Shows orientation dots and refdes only when Magnify &lt; 0.4, and only for components
        /// whose centre is in the visible window.
        /// </summary>
        private void _ReloadRefDesTextDisplay()
        {
            _displayedComponentOrientations.Clear();
            _displayedComponentRefdes.Clear();

            // Below the 0.4 magnify threshold both displayed lists stay empty, so no orientation
            // dots or refdes text are drawn.
            if (_coorSys.Magnify < 0.4)
            {
                // This is the visible window in map coordinates. The screen's left edge lies
                // RefPoint.X pixels before the reference, so its map X is OffsetX - RefPoint.X ×
                // MoveRatio, and the window size is scaled by MoveRatio.
                Rect viewRect = new Rect(_coorSys.OffsetX - _coorSys.RefPoint.X * _coorSys.MoveRatio,
                                         _coorSys.OffsetY - _coorSys.RefPoint.Y * _coorSys.MoveRatio,
                                         _coorSys.ViewWindowActualWidth * _coorSys.MoveRatio,
                                         _coorSys.ViewWindowActualHeight * _coorSys.MoveRatio);
                // Index j matches the orientation and refdes caches, which are filled in the same
                // order as the component geometries.
                for (int j = 0; j < _allDisplayComponents.Count; j++)
                {
                    // Every entry must be a RectangleGeometry. The bounds test is strict, so a
                    // centre lying exactly on the window edge is not shown.
                    Rect rect = ((RectangleGeometry)_allDisplayComponents[j]).Rect;
                    double xPos = rect.X + rect.Width / 2;
                    double yPos = rect.Y + rect.Height / 2;
                    if (xPos > viewRect.Left && xPos < viewRect.Right && yPos > viewRect.Top && yPos < viewRect.Bottom)
                    {
                        _displayedComponentOrientations.Add(_allCacheComponentOrientations[j]);
                        _displayedComponentRefdes.Add(_allCacheComponentRefdes[j]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets each pen thickness to MoveRatio, so lines stay about one screen pixel wide at any
        /// zoom. The frozen pens are cloned, changed and frozen again.
        /// </summary>
        private void _InvalidatePenThickness()
        {
            GeometryDrawing[] drawings =
            {
                ComponentGeometryDrawing, GlobalFiducialGeometryDrawing, LocalFiducialGeometryDrawing, BoardGeometryDrawing,
                PanelGeometryDrawing, OriginGeometryDrawing, RullerGeometryDrawing, ArrowGeometryDrawing,
                ArrowTextGeometryDrawing, SelectedComponentGeometryDrawing
            };
            // Only these ten drawings get the new thickness. For example, MoveRatio 4 gives a pen
            // 4 units wide in map space.
            foreach (GeometryDrawing drawing in drawings)
            {
                Pen pen = drawing.Pen.Clone();
                pen.Thickness = _coorSys.MoveRatio;
                pen.Freeze();
                drawing.Pen = pen;
            }
        }

        private void _ConvertToMapCoordinate(ref Point mousePosition)
        {
            // Example: with RefPoint.X 10, MoveRatio 2 and OffsetX 100, screen X 60 maps to (60 -
            // 10) × 2 + 100 = 200. Unlike the readout, there is no reference-point shift or Y flip
            // here.
            mousePosition.X = (mousePosition.X - _coorSys.RefPoint.X) * _coorSys.MoveRatio + _coorSys.OffsetX;
            mousePosition.Y = (mousePosition.Y - _coorSys.RefPoint.Y) * _coorSys.MoveRatio + _coorSys.OffsetY;
        }

        /// <summary>
        /// CAD rect with Y up: a point is inside when Bottom &lt;= Y &lt;= Top; edges count as
        /// inside.
        /// </summary>
        private bool _IsPointInRect(Point p, CartesianRect r)
        {
            // Example: for a rect with Left 0, Right 100, Bottom 0 and Top 50, the point (100, 50)
            // is inside and (50, 60) is not.
            return !(p.X < r.Left || p.X > r.Right || p.Y > r.Top || p.Y < r.Bottom);
        }

        #endregion
    }
}
