/*
 * Persists a SaveObj as JSON in a file named save.dat inside the given directory and reads it
 * back. Save writes the whole object with JsonUtility. Load and GetTime read the file into a fresh
 * SaveObj with FromJsonOverwrite, so fields missing from the JSON keep whatever the constructor
 * set. Load returns null and GetTime returns 0 when the file does not exist.
 */
using System.IO;
using UnityEngine;

namespace Util
{
    public static class FileStreamWithJson
    {
        public static void Save(string filePath, SaveObj saveObj)
        {
            if (Directory.Exists(filePath) == false) Directory.CreateDirectory(filePath);
            // filePath names a directory, and the file name is appended only after that directory
            // is ensured.
            filePath += "/save.dat";
            var fileStream = new FileStream(filePath, FileMode.Create);
            var filedata = JsonUtility.ToJson(saveObj);
            var wr = new StreamWriter(fileStream);
            wr.Write(filedata);
            // Closing the writer flushes its buffer; without this the JSON may never reach the
            // file.
            wr.Close();
            fileStream.Close();
        }

        public static SaveObj Load(string filePath)
        {
            filePath += "/save.dat";
            var saveObject = new SaveObj(0f, 0, 0, 0, 0, 0, 0);
            if (File.Exists(filePath))
            {
                using var fileStream = new FileStream(filePath, FileMode.Open);
                using var sr = new StreamReader(fileStream);
                var jsondata = sr.ReadToEnd();
                JsonUtility.FromJsonOverwrite(jsondata, saveObject);
                sr.Close();
                fileStream.Close();
            }
            else
            {
                return null;
            }

            return saveObject;
        }

        public static double GetTime(string filePath)
        {
            filePath += "/save.dat";
            var saveObject = new SaveObj(0f, 0, 0, 0, 0, 0,0);
            if (File.Exists(filePath))
            {
                using var fileStream = new FileStream(filePath, FileMode.Open);
                using var sr = new StreamReader(fileStream);
                var jsondata = sr.ReadToEnd();
                JsonUtility.FromJsonOverwrite(jsondata, saveObject);
                sr.Close();
                fileStream.Close();
            }
            else
            {
                return 0f;
            }

            return saveObject.CurrentGameTime;
        }
    }
}
