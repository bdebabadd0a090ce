/*
 * Keeps an in-memory list of ProgramLibraryViewModel entries that mirrors an XML file whose path
 * comes from the configuration. The constructor loads the file once, or creates it holding an
 * empty list when it does not exist. AddProgram and the Programs setter change only memory, so
 * SaveToFile must be called for a change to persist. Reading and writing both run XmlSerializer
 * over the whole List, so the file always holds the full list and never a single entry.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Xml.Serialization;

namespace JPGui.CommonUC
{
    /// <summary>
    /// Keeps the library sync program list and persists it to an XML file.
    /// </summary>
    public class ProgramStore
    {
        /// <summary>
        /// Set to an empty list before loading, so the store holds an empty list when the file is
        /// missing.
        /// </summary>
        private List<ProgramLibraryViewModel> _programs;

        public ProgramStore()
        {
            _programs = new List<ProgramLibraryViewModel>();
            _ReadFromFile();
        }

        private void _ReadFromFile()
        {
            string fileFullPath = JPBusinessLayerM.Application.ConfigReader.Instance.Config.LibrarySyncProgramFilePath;
            if (System.IO.File.Exists(fileFullPath))
            {
                XmlSerializer programSerializer = new XmlSerializer(typeof(List<ProgramLibraryViewModel>));
                System.IO.FileStream programStream = new System.IO.FileStream(fileFullPath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite);

                System.Xml.XmlTextReader programReader = new System.Xml.XmlTextReader(programStream);
                // A null resolver keeps the reader from fetching external resources, such as a
                // DTD, that the file refers to.
                programReader.XmlResolver = null;
                // Replaces the empty list with the deserialized one. A malformed file makes
                // Deserialize throw out of the constructor, because this branch has no catch.
                _programs = (List<ProgramLibraryViewModel>)(programSerializer.Deserialize(programReader));
                programReader.Close();

            }
            else
            {
                try
                {
                    string dir = System.IO.Path.GetDirectoryName(fileFullPath);
                    // CreateDirectory succeeds when the folder already exists, so it can run
                    // before every write.
                    System.IO.Directory.CreateDirectory(dir);

                    XmlSerializer programSerializer = new XmlSerializer(typeof(List<ProgramLibraryViewModel>));
                    System.IO.TextWriter programTw = new System.IO.StreamWriter(fileFullPath);
                    // Writes the empty list so the next start finds a file to read. A failure here
                    // is caught and the store goes on with the empty list.
                    programSerializer.Serialize(programTw, _programs);
                    programTw.Close();
                }
                catch (System.Exception ex)
                {
                    string msg = ex.Message;
                }
            }
        }

        public void AddProgram(ProgramLibraryViewModel program)
        {
            _programs.Add(program);
        }

        /// <summary>
        /// Rewrites the whole file from the current list. A failed save throws to the caller.
        /// </summary>
        public void SaveToFile()
        {
            string fileFullPath = JPBusinessLayerM.Application.ConfigReader.Instance.Config.LibrarySyncProgramFilePath;
            try
            {
                string dir = System.IO.Path.GetDirectoryName(fileFullPath);
                System.IO.Directory.CreateDirectory(dir);

                XmlSerializer programSerializer = new XmlSerializer(typeof(List<ProgramLibraryViewModel>));
                // A StreamWriter opened on a path overwrites an existing file, so the saved
                // content is exactly the current list.
                System.IO.TextWriter programTw = new System.IO.StreamWriter(fileFullPath);
                programSerializer.Serialize(programTw, _programs);
                programTw.Close();
            }
            catch (System.Exception ex)
            {
                // Wraps the failure with the target path and keeps the original exception as
                // InnerException.
                throw new System.IO.IOException("The program list was not saved to " + fileFullPath + ": " + ex.Message, ex);
            }
        }

        public List<ProgramLibraryViewModel> Programs
        {
            get { return _programs; }
            // The setter only swaps the list reference; nothing is written until SaveToFile.
            set { _programs = value; }
        }

    }

}
