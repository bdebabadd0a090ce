using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;

namespace JPBusinessLayerM.Algorithm
{
    /// <summary>
    /// An OCV check of an algorithm: the OCV algorithm, whose device name is the model name, and
    /// the model image it reads.
    /// </summary>
    public class OcvAlgorithm
    {
        #region Constructor

        public OcvAlgorithm(Algorithm algo, string ocvImagePath)
        {
            Algo = algo;
            OcvImagePath = ocvImagePath ?? "";
        }

        #endregion

        #region Public Properties

        public Algorithm Algo { get; private set; }

        /// <summary>
        /// The model image file; "" when there is none.
        /// </summary>
        public string OcvImagePath { get; private set; }

        public string OcvModelName
        {
            get { return Algo.DeviceName; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Whether both check alike: identical algorithms and model images of the same content,
        /// and, unless ignoreName is set, the same model name.
        /// </summary>
        public bool IsIdentical(OcvAlgorithm ocv, bool ignoreName)
        {
            return (ignoreName || OcvModelName == ocv.OcvModelName)
                && Algo.IsIdentical(ocv.Algo)
                && _ReadImage(OcvImagePath).SequenceEqual(_ReadImage(ocv.OcvImagePath));
        }

        /// <summary>
        /// The model name and its image (null when the image file is missing).
        /// </summary>
        public KeyValuePair<string, BitmapImage> GetOcvImageAndName()
        {
            BitmapImage image = null;
            if (File.Exists(OcvImagePath))
            {
                image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri(Path.GetFullPath(OcvImagePath));
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
            }
            return new KeyValuePair<string, BitmapImage>(OcvModelName, image);
        }

        #endregion

        #region Private Methods

        private static byte[] _ReadImage(string path)
        {
            return File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
        }

        #endregion
    }
}
