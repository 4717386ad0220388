using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the project's stores are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    internal static class TestData
    {
        // Points Application.persistentDataPath (the programs' data folder) at a new empty folder.
        public static string NewDataPath()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Application.s_PersistentDataPath = dir;
            return dir;
        }
    }
}
