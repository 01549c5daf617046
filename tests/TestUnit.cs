using SB_Setting_Tool.Models;
using System;
using System.Collections.Generic;
using System.IO;

namespace SB_Setting_Tool.Tests
{
    /// <summary>
    /// Test helper: a unit of the unit stand-in (stubs/HidDfu) and the search result that a search of it gives,
    /// with the model's LocalRoot in a fresh folder.
    /// </summary>
    static class TestUnit
    {
        /// <summary>
        /// A fresh LocalRoot, written with backslashes as the program's own (Mono maps them); returned with slashes.
        /// </summary>
        public static string Root()
        {
            string root = Path.GetTempPath().TrimEnd('/') + @"\sbtest\" + Guid.NewGuid().ToString("N") + @"\";
            DeviceControlModel.LocalRoot = root;
            return root.Replace('\\', '/');
        }

        /// <summary>
        /// Presents one unit of the model to the stand-in, from a fresh copy of its sample data.
        /// </summary>
        public static void Plug(string model, string fail = "", string extraLines = "")
        {
            string data = Path.Combine(Path.GetTempPath(), "sbtest", model + "_" + Guid.NewGuid().ToString("N") + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(data));
            // Lines added after the sample's replace the sample's keys.
            File.WriteAllText(data, File.ReadAllText(Path.Combine(RepoRoot(), "stubs", "HidDfu", "data", model + ".txt")) + "\n" + extraLines);
            Environment.SetEnvironmentVariable("HIDDFU_DATA", data);
            Environment.SetEnvironmentVariable("HIDDFU_MODEL", model);
            Environment.SetEnvironmentVariable("HIDDFU_FAIL", fail);
        }

        public static string RepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return dir;
        }

        /// <summary>
        /// Fills the search result as a search finding `units` units of the model in HID mode would.
        /// </summary>
        public static void Search(string model, int units = 1)
        {
            HidSearchModel.IsEven = true;
            HidSearchModel.HidConnectCountInit(0);
            ushort n = (ushort)units;
            switch (model)
            {
                case "SB6X": HidSearchModel.Count_SB6X_HID_A[0] = n; HidSearchModel.Count_SB6X_HID_B[0] = n; break;
                case "ONE": HidSearchModel.Count_ONE_HID[0] = n; break;
                case "SB6XR": HidSearchModel.Count_SB6XR_HID_A[0] = n; HidSearchModel.Count_SB6XR_HID_B[0] = n; break;
                case "SX1": HidSearchModel.Count_SX1_HID_A[0] = n; HidSearchModel.Count_SX1_HID_B[0] = n; break;
            }
            if (units > 0)
            {
                HidSearchModel.Id_Hid_A[0] = @"HID\" + model + @"\A";
                HidSearchModel.Id_Hid_B[0] = model == "ONE" ? "" : @"HID\" + model + @"\B";
            }
        }

        /// <summary>
        /// A model with the unit plugged in and found, and the names it raised.
        /// </summary>
        public static DeviceControlModel Connected(string model, List<string> raised = null, string fail = "", string extraLines = "")
        {
            Plug(model, fail, extraLines);
            Search(model);
            var dcm = new DeviceControlModel();
            if (raised != null)
            {
                dcm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            }
            dcm.JudgeSearchResult();
            return dcm;
        }
    }
}
