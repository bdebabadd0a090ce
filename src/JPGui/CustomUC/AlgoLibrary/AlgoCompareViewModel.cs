/*
 * Presents one algorithm/program pair for a comparison view, with a second pair kept as the
 * baseline it is judged against. The two label properties walk the shown pair's OCV and alternate
 * dictionaries and tag each entry's device name as unchanged, new or modified relative to the
 * baseline. The many numeric properties are fixed-index reads from the arrays under Algo.Legacy,
 * grouped by array. Every getter reads through live references on each call and caches nothing, so
 * results follow later changes to either pair or to a baseline set through algoForCompare.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using JPBusinessLayerM.Program;
using JPBusinessLayerM.Algorithm;
using JPBusinessLayerM;
using System.Windows;

namespace JPGui.CustomUC.AlgoLibrary
{
    public class AlgoCompareViewModel
    {
        /// <summary>
        /// Caller-supplied identifier, returned as is by NumberId; nothing in the class derives it
        /// from either pair.
        /// </summary>
        private int _number;
        /// <summary>
        /// Baseline read only by OCVName and AlternateName; it and its Algo must be non-null when
        /// either label is read, otherwise the loops throw.
        /// </summary>
        private AlgorithmProgramPair _algoForCompare;
        /// <summary>
        /// The pair whose data every other property exposes; all getters dereference _algo.Algo, so
        /// it must have a non-null Algo.
        /// </summary>
        private AlgorithmProgramPair _algo;

        /// <summary>
        /// Stores the three arguments without validation, so a null pair only fails later, when a
        /// property that reads it is accessed.
        /// </summary>
        public AlgoCompareViewModel(AlgorithmProgramPair algo, int number, AlgorithmProgramPair algoForCompare)
        {
            _algo = algo;
            _number = number;
            _algoForCompare = algoForCompare;
        }

        /// <summary>
        /// Swaps the baseline; because the labels are rebuilt on every get, the next read of
        /// OCVName or AlternateName uses the new pair.
        /// </summary>
        public AlgorithmProgramPair algoForCompare
        {
            get { return _algoForCompare; }
            set { _algoForCompare = value; }
        }

        public string FullDatFilePath
        {
            get { return _algo.FullDatFilePath; }
        }
        public string ShortDatFilePath
        {
            get { return _algo.ShortDatFilePath; }
        }
        /// <summary>
        /// DeviceName, like the file paths above, comes from the shown pair, never from the
        /// baseline.
        /// </summary>
        public String DeviceName
        {
            get { return _algo.Algo.DeviceName; }
        }
        public int NumberId
        {
            get { return _number; }
        }
        public int NumberOfOCV
        {
            // Count() over a dictionary gives its number of key/value entries, one per OCV
            // algorithm.
            get { return _algo.Algo.OcvAlgorithms.Count(); }
        }
        public List<string> ComponentImage
        {
            // The image path list comes from the shown pair only; the baseline's images are not
            // consulted.
            get { return _algo.Algo.AlgorithmImage.AlgorithmImagePathList; }
        }
        /// <summary>
        /// Builds a comma-separated list of OCV device names, each tagged against the baseline. An
        /// entry counts as unchanged if IsIdentical(..., true) holds for any baseline OCV, whatever
        /// its key; otherwise it is tagged "(new)" when its key is absent from the baseline and
        /// "(modified)" when the key is present. For example, current {k1: A, k2: B, k3: C} against
        /// baseline {k1: A unchanged, k2: B changed} yields "A, B(modified),C(new), ". The trailing
        /// separator is kept, an empty current dictionary yields an empty string, and baseline-only
        /// entries are not listed.
        /// </summary>
        public String OCVName
        {
            get
            {
                string name = string.Empty;
                bool isOcvIdentical;
                foreach (KeyValuePair<string, OcvAlgorithm> ocv in _algo.Algo.OcvAlgorithms)
                {
                    // Reset per entry so a match found for the previous OCV does not carry over;
                    // with an empty baseline it stays false and the entry falls through to the
                    // new/modified test.
                    isOcvIdentical = false;
                    // Scans the whole baseline rather than looking up by key, so the worst case is
                    // one IsIdentical call per pair of current and baseline entries.
                    foreach (KeyValuePair<string, OcvAlgorithm> ocvBase in _algoForCompare.Algo.OcvAlgorithms)
                    {
                        isOcvIdentical = ocv.Value.IsIdentical(ocvBase.Value,true);
                        if (isOcvIdentical)
                        {
                            name += ocv.Value.Algo.DeviceName + ", ";
                            // The first identical baseline entry settles the tag; further matches
                            // would only append the name again.
                            break;
                        }
                    }
                    if(!isOcvIdentical)
                    {
                        // Reached only when no baseline entry is identical, so a shared key here
                        // means the same slot now holds different content.
                        if(!_algoForCompare.Algo.OcvAlgorithms.ContainsKey(ocv.Key))
                        {
                            name += ocv.Value.Algo.DeviceName + "(new), ";
                        }
                        else
                        {
                            // Unlike the other two cases, this suffix has no space after the
                            // comma.
                            name += ocv.Value.Algo.DeviceName + "(modified),";
                        }
                    }
                }
                return name;
            }
        }
        /// <summary>
        /// Returns the shown pair's OCV dictionary, not the baseline's, so the view can list the
        /// entries that OCVName only summarises.
        /// </summary>
        public Dictionary<string,OcvAlgorithm> OcvAlgorithmDict
        {
            get
            {
                return _algo.Algo.OcvAlgorithms;
            }
        }
        public int NumberOfAlternate
        {
            get { return _algo.Algo.AlternateAlgorithms.Count(); }
        }
        /// <summary>
        /// Builds the alternate-algorithm label like OCVName but matches strictly by key: an entry
        /// whose key is missing from the baseline is "(new)", one whose baseline counterpart fails
        /// the one-argument IsIdentical is "(modified)", and otherwise the bare device name is
        /// used. For example, current {a: X, b: Y} with baseline {a: X unchanged} gives "X, Y(new),
        /// ". Every entry ends with ", ", and baseline-only keys are not reported.
        /// </summary>
        public String AlternateName
        {
            get
            {
                string name = string.Empty;
                foreach (KeyValuePair<string, AltAlgorithm> alt in _algo.Algo.AlternateAlgorithms)
                {
                    // ContainsKey guards the indexer below, which would throw KeyNotFoundException
                    // for a key the baseline lacks.
                    if (_algoForCompare.Algo.AlternateAlgorithms.ContainsKey(alt.Key))
                    {
                        if (!alt.Value.IsIdentical(_algoForCompare.Algo.AlternateAlgorithms[alt.Key]))
                        {
                            name += alt.Value.Algo.DeviceName + "(modified), ";
                        }
                        else
                        {
                            name += alt.Value.Algo.DeviceName + ", ";
                        }
                    }
                    else
                    {
                        name += alt.Value.Algo.DeviceName + "(new), ";
                    }

                }
                return name;
            }
        }

        /// <summary>
        /// Body is read at fixed positions 0 to 5; nothing checks its length, so a shorter Body
        /// fails when a property past its end is read.
        /// </summary>
        public int BodyX
        {
            get { return _algo.Algo.Legacy.Body[0]; }
        }
        public int BodyY
        {
            get { return _algo.Algo.Legacy.Body[1]; }
        }
        public int BodyXOffset
        {
            get { return _algo.Algo.Legacy.Body[2]; }
        }
        public int BodyYOffset
        {
            get { return _algo.Algo.Legacy.Body[3]; }
        }
        public int BodyHeight
        {
            get { return _algo.Algo.Legacy.Body[4]; }
        }
        public int BodyColour
        {
            get { return _algo.Algo.Legacy.Body[5]; }
        }

        /// <summary>
        /// Search holds the search-area size at indices 0 and 1.
        /// </summary>
        public int SearchAreaWidth
        {
            get { return _algo.Algo.Legacy.Search[0]; }
        }
        public int SearchAreaHeight
        {
            get { return _algo.Algo.Legacy.Search[1]; }
        }

        /// <summary>
        /// Bound positions 0 to 2 hold width, height and ink width, following the property names.
        /// </summary>
        public int BoundWidth
        {
            get { return _algo.Algo.Legacy.Bound[0]; }
        }
        public int BoundHeight
        {
            get { return _algo.Algo.Legacy.Bound[1]; }
        }
        public int BoundInkWid
        {
            get { return _algo.Algo.Legacy.Bound[2]; }
        }

        /// <summary>
        /// Leads and Pads share one six-slot layout: X, Y, X offset, Y offset, pitch, height.
        /// </summary>
        public int LeadX
        {
            get { return _algo.Algo.Legacy.Leads[0]; }
        }
        public int LeadY
        {
            get { return _algo.Algo.Legacy.Leads[1]; }
        }
        public int LeadXOffset
        {
            get { return _algo.Algo.Legacy.Leads[2]; }
        }
        public int LeadYOffset
        {
            get { return _algo.Algo.Legacy.Leads[3]; }
        }
        public int LeadPitch
        {
            get { return _algo.Algo.Legacy.Leads[4]; }
        }
        public int LeadHeight
        {
            get { return _algo.Algo.Legacy.Leads[5]; }
        }

        /// <summary>
        /// NumPins holds one pin count per side, indexed 0 to 3 in the order N, S, E, W as the
        /// suffixes show.
        /// </summary>
        public int PinNumN
        {
            get { return _algo.Algo.Legacy.NumPins[0]; }
        }
        public int PinNumS
        {
            get { return _algo.Algo.Legacy.NumPins[1]; }
        }
        public int PinNumE
        {
            get { return _algo.Algo.Legacy.NumPins[2]; }
        }
        public int PinNumW
        {
            get { return _algo.Algo.Legacy.NumPins[3]; }
        }

        /// <summary>
        /// Thresh spans ten slots; indices 7 to 9 are the upper counterparts of the area, height
        /// and volume values at 4 to 6.
        /// </summary>
        public int ThresholdPres
        {
            get { return _algo.Algo.Legacy.Thresh[0]; }
        }
        public int ThresholdHor
        {
            get { return _algo.Algo.Legacy.Thresh[1]; }
        }
        public int ThresholdVer
        {
            get { return _algo.Algo.Legacy.Thresh[2]; }
        }
        public int ThresholdSkew
        {
            get { return _algo.Algo.Legacy.Thresh[3]; }
        }
        public int ThresholdArea
        {
            get { return _algo.Algo.Legacy.Thresh[4]; }
        }
        public int ThresholdHeight
        {
            get { return _algo.Algo.Legacy.Thresh[5]; }
        }
        public int ThresholdVol
        {
            get { return _algo.Algo.Legacy.Thresh[6]; }
        }
        public int ThresholdAreaUp
        {
            get { return _algo.Algo.Legacy.Thresh[7]; }
        }
        public int ThresholdHeightUp
        {
            get { return _algo.Algo.Legacy.Thresh[8]; }
        }
        public int ThresholdVolUp
        {
            get { return _algo.Algo.Legacy.Thresh[9]; }
        }

        /// <summary>
        /// Same layout as Leads, read from Pads.
        /// </summary>
        public int PadX
        {
            get { return _algo.Algo.Legacy.Pads[0]; }
        }
        public int PadY
        {
            get { return _algo.Algo.Legacy.Pads[1]; }
        }
        public int PadXOffset
        {
            get { return _algo.Algo.Legacy.Pads[2]; }
        }
        public int PadYOffset
        {
            get { return _algo.Algo.Legacy.Pads[3]; }
        }
        public int PadPitch
        {
            get { return _algo.Algo.Legacy.Pads[4]; }
        }
        public int PadHeight
        {
            get { return _algo.Algo.Legacy.Pads[5]; }
        }

        /// <summary>
        /// Orient0 entries are nullable and passed through unchanged, so a null slot reaches the
        /// view as null rather than zero; thirteen positions, 0 to 12, are exposed.
        /// </summary>
        public int? Orientdx
        {
            get { return _algo.Algo.Legacy.Orient0[0]; }
        }
        public int? Orientdy
        {
            get { return _algo.Algo.Legacy.Orient0[1]; }
        }
        public int? Orientbx
        {
            get { return _algo.Algo.Legacy.Orient0[2]; }
        }
        public int? Orientby
        {
            get { return _algo.Algo.Legacy.Orient0[3]; }
        }
        public int? OrientCheckdx
        {
            get { return _algo.Algo.Legacy.Orient0[4]; }
        }
        public int? OrientMode
        {
            get { return _algo.Algo.Legacy.Orient0[5]; }
        }
        public int? OrientExpected
        {
            get { return _algo.Algo.Legacy.Orient0[6]; }
        }
        public int? OrientThresh
        {
            get { return _algo.Algo.Legacy.Orient0[7]; }
        }
        public int? OrientFour
        {
            get { return _algo.Algo.Legacy.Orient0[8]; }
        }
        public int? Orientdx2
        {
            get { return _algo.Algo.Legacy.Orient0[9]; }
        }
        public int? Orientdy2
        {
            get { return _algo.Algo.Legacy.Orient0[10]; }
        }
        public int? OrientNoShift
        {
            get { return _algo.Algo.Legacy.Orient0[11]; }
        }
        public int? OrientPolarity
        {
            get { return _algo.Algo.Legacy.Orient0[12]; }
        }

        /// <summary>
        /// Filter and Camdata are plain int slots, four each, read at indices 0 to 3.
        /// </summary>
        public int Filter1
        {
            get { return _algo.Algo.Legacy.Filter[0]; }
        }
        public int Filter2
        {
            get { return _algo.Algo.Legacy.Filter[1]; }
        }
        public int Filter3
        {
            get { return _algo.Algo.Legacy.Filter[2]; }
        }
        public int Filter4
        {
            get { return _algo.Algo.Legacy.Filter[3]; }
        }

        public int CamData1
        {
            get { return _algo.Algo.Legacy.Camdata[0]; }
        }
        public int CamData2
        {
            get { return _algo.Algo.Legacy.Camdata[1]; }
        }
        public int CamData3
        {
            get { return _algo.Algo.Legacy.Camdata[2]; }
        }
        public int CamData4
        {
            get { return _algo.Algo.Legacy.Camdata[3]; }
        }

        /// <summary>
        /// Paste, Colour, Generalp, Extrap, Alocationp and the 3D arrays below are nullable like
        /// Orient0; each getter reads the slot at its numeric suffix minus one.
        /// </summary>
        public int? Paste1
        {
            get { return _algo.Algo.Legacy.Paste[0]; }
        }
        public int? Paste2
        {
            get { return _algo.Algo.Legacy.Paste[1]; }
        }
        public int? Paste3
        {
            get { return _algo.Algo.Legacy.Paste[2]; }
        }
        public int? Paste4
        {
            get { return _algo.Algo.Legacy.Paste[3]; }
        }
        public int? Paste5
        {
            get { return _algo.Algo.Legacy.Paste[4]; }
        }
        public int? Paste6
        {
            get { return _algo.Algo.Legacy.Paste[5]; }
        }
        public int? Paste7
        {
            get { return _algo.Algo.Legacy.Paste[6]; }
        }

        public int? Colour1
        {
            get { return _algo.Algo.Legacy.Colour[0]; }
        }
        public int? Colour2
        {
            get { return _algo.Algo.Legacy.Colour[1]; }
        }
        public int? Colour3
        {
            get { return _algo.Algo.Legacy.Colour[2]; }
        }
        public int? Colour4
        {
            get { return _algo.Algo.Legacy.Colour[3]; }
        }
        public int? Colour5
        {
            get { return _algo.Algo.Legacy.Colour[4]; }
        }
        public int? Colour6
        {
            get { return _algo.Algo.Legacy.Colour[5]; }
        }
        public int? Colour7
        {
            get { return _algo.Algo.Legacy.Colour[6]; }
        }
        public int? Colour8
        {
            get { return _algo.Algo.Legacy.Colour[7]; }
        }
        public int? Colour9
        {
            get { return _algo.Algo.Legacy.Colour[8]; }
        }

        public int? GeneralParam1
        {
            get { return _algo.Algo.Legacy.Generalp[0]; }
        }
        public int? GeneralParam2
        {
            get { return _algo.Algo.Legacy.Generalp[1]; }
        }
        public int? GeneralParam3
        {
            get { return _algo.Algo.Legacy.Generalp[2]; }
        }
        public int? GeneralParam4
        {
            get { return _algo.Algo.Legacy.Generalp[3]; }
        }
        public int? GeneralParam5
        {
            get { return _algo.Algo.Legacy.Generalp[4]; }
        }
        public int? GeneralParam6
        {
            get { return _algo.Algo.Legacy.Generalp[5]; }
        }

        public int? ExtraParam1
        {
            get { return _algo.Algo.Legacy.Extrap[0]; }
        }
        public int? ExtraParam2
        {
            get { return _algo.Algo.Legacy.Extrap[1]; }
        }
        public int? ExtraParam3
        {
            get { return _algo.Algo.Legacy.Extrap[2]; }
        }
        public int? ExtraParam4
        {
            get { return _algo.Algo.Legacy.Extrap[3]; }
        }
        public int? ExtraParam5
        {
            get { return _algo.Algo.Legacy.Extrap[4]; }
        }
        public int? ExtraParam6
        {
            get { return _algo.Algo.Legacy.Extrap[5]; }
        }
        public int? ExtraParam7
        {
            get { return _algo.Algo.Legacy.Extrap[6]; }
        }
        public int? ExtraParam8
        {
            get { return _algo.Algo.Legacy.Extrap[7]; }
        }

        /// <summary>
        /// Only the first three Alocationp slots are exposed.
        /// </summary>
        public int? LocationParam1
        {
            get { return _algo.Algo.Legacy.Alocationp[0]; }
        }
        public int? LocationParam2
        {
            get { return _algo.Algo.Legacy.Alocationp[1]; }
        }
        public int? LocationParam3
        {
            get { return _algo.Algo.Legacy.Alocationp[2]; }
        }

        public int? Info3D1
        {
            get { return _algo.Algo.Legacy.Info3D[0]; }
        }
        public int? Info3D2
        {
            get { return _algo.Algo.Legacy.Info3D[1]; }
        }
        public int? Info3D3
        {
            get { return _algo.Algo.Legacy.Info3D[2]; }
        }
        public int? Info3D4
        {
            get { return _algo.Algo.Legacy.Info3D[3]; }
        }
        public int? Info3D5
        {
            get { return _algo.Algo.Legacy.Info3D[4]; }
        }
        public int? Info3D6
        {
            get { return _algo.Algo.Legacy.Info3D[5]; }
        }
        public int? Info3D7
        {
            get { return _algo.Algo.Legacy.Info3D[6]; }
        }
        public int? Info3D8
        {
            get { return _algo.Algo.Legacy.Info3D[7]; }
        }
        public int? Info3D9
        {
            get { return _algo.Algo.Legacy.Info3D[8]; }
        }
        public int? Info3D10
        {
            get { return _algo.Algo.Legacy.Info3D[9]; }
        }
        public int? Info3D11
        {
            get { return _algo.Algo.Legacy.Info3D[10]; }
        }
        public int? Info3D12
        {
            get { return _algo.Algo.Legacy.Info3D[11]; }
        }
        /// <summary>
        /// Reads index 0, the same slot as Info3D1, so the two always return the same value.
        /// </summary>
        public int? Info3D
        {
            get { return _algo.Algo.Legacy.Info3D[0]; }
        }

        /// <summary>
        /// Joint3D is exposed at indices 0 to 9 and Cr3D below at indices 0 to 4.
        /// </summary>
        public int? Joint3D1
        {
            get { return _algo.Algo.Legacy.Joint3D[0]; }
        }
        public int? Joint3D2
        {
            get { return _algo.Algo.Legacy.Joint3D[1]; }
        }
        public int? Joint3D3
        {
            get { return _algo.Algo.Legacy.Joint3D[2]; }
        }
        public int? Joint3D4
        {
            get { return _algo.Algo.Legacy.Joint3D[3]; }
        }
        public int? Joint3D5
        {
            get { return _algo.Algo.Legacy.Joint3D[4]; }
        }
        public int? Joint3D6
        {
            get { return _algo.Algo.Legacy.Joint3D[5]; }
        }
        public int? Joint3D7
        {
            get { return _algo.Algo.Legacy.Joint3D[6]; }
        }
        public int? Joint3D8
        {
            get { return _algo.Algo.Legacy.Joint3D[7]; }
        }
        public int? Joint3D9
        {
            get { return _algo.Algo.Legacy.Joint3D[8]; }
        }
        public int? Joint3D10
        {
            get { return _algo.Algo.Legacy.Joint3D[9]; }
        }

        public int? Cr3D1
        {
            get { return _algo.Algo.Legacy.Cr3D[0]; }
        }
        public int? Cr3D2
        {
            get { return _algo.Algo.Legacy.Cr3D[1]; }
        }
        public int? Cr3D3
        {
            get { return _algo.Algo.Legacy.Cr3D[2]; }
        }
        public int? Cr3D4
        {
            get { return _algo.Algo.Legacy.Cr3D[3]; }
        }
        public int? Cr3D5
        {
            get { return _algo.Algo.Legacy.Cr3D[4]; }
        }
    }
}
