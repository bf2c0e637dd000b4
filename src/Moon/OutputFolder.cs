/*
 * Holds output locations derived from Unity's persistentDataPath, which the static constructor
 * reads once. BuildOutputPath is computed lazily as a web_loader subfolder of it unless
 * ForceBuildOutputPath set a path first. ResetBuildOutputPath clears either value, so the next
 * read recomputes the default.
 */
using System.IO;
using UnityEngine;

namespace Moon {
    public static class OutputFolder {
        private static string m_appData;
        private static string m_path;
        private static bool m_isContentPackage;

        public static string AppData => m_appData;

        public static void ForceBuildOutputPath(string path) {
            m_path = path;
        }

        public static string BuildOutputPath {
            get {
                // Null means unset, so forcing null also falls back to the default.
                if (m_path == null) {
                    m_path = Path.Combine(AppData, "web_loader");
                }
                return m_path;
            }
        }

        public static bool IsContentPackage {
            get {
                return m_isContentPackage;
            }
            set {
                if (m_isContentPackage != value) {
                    m_isContentPackage = value;
                }
            }
        }

        public static void ResetBuildOutputPath() {
            m_path = null;
        }

        static OutputFolder() {
            m_appData = Application.persistentDataPath;
        }
    }
}
