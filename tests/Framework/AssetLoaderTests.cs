/*
 * The test builds a module in a random temporary folder, points Application.streamingAssetsPath at
 * it, and writes Parts.json describing two bundles and two assets, plus empty bundle files. It
 * then loads that config through AssetLoader, clones the prefab twice and generates the material.
 * Destroying the clones one at a time and calling Unload shows that an asset and its bundle are
 * released only when no instance is left, while a bundle another loaded asset still uses stays
 * open. The finally block removes the module and restores the path, since AssetLoader.Instance is
 * shared with other tests.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    /// <summary>The module loader the start rests on: its bundles open while an asset of theirs is in use.</summary>
    public class AssetLoaderTests
    {
        [Fact]
        public void ClonedPrefabIsReleasedWithItsBundlesOnceItsInstancesAreGone()
        {
            EngineHost.Reset();
            var shipped = Application.streamingAssetsPath;
            // A random folder name keeps separate runs from using the same module.
            var module = Path.Combine(Path.GetTempPath(), "fw-" + Path.GetRandomFileName());
            Application.streamingAssetsPath = module;
            try
            {
                Directory.CreateDirectory(Path.Combine(module, "Parts"));
                // Conveyor lives in the models bundle and depends on materials, and Belt.mat lives
                // in materials, so the materials bundle is shared by both assets.
                File.WriteAllText(Path.Combine(module, "Parts", "Parts.json"), @"{
                    ""BundleInfoDic"": { ""models"": { ""bundle_name"": ""models"" }, ""materials"": { ""bundle_name"": ""materials"" } },
                    ""AssetInfoArr"": [ { ""asset_path"": ""Conveyor"", ""bundle_name"": ""models"", ""dependenciesLst"": [ ""materials"" ] },
                                       { ""asset_path"": ""Looks/Belt.mat"", ""bundle_name"": ""materials"" } ] }");
                File.WriteAllText(Path.Combine(module, "Parts", "models"), "");
                File.WriteAllText(Path.Combine(module, "Parts", "materials"), "");
                var conveyor = EngineHost.Prefab("Conveyor");
                // A child is added so the check below can show a clone copies the prefab's
                // children.
                new GameObject("Belt").transform.SetParent(conveyor.transform, false);

                var loader = AssetLoader.Instance;
                var assets = loader.ConfigAssembly(loader.LoadAssetBundleConfig("Parts").Result);
                // Clone and Generate find assets by module name in base2Assets, so the assembled
                // assets must be stored under "Parts".
                loader.base2Assets["Parts"] = assets;
                // An unknown module gives a null config rather than an exception.
                Assert.Null(loader.LoadAssetBundleConfig("NoSuchModule").Result);

                var first = loader.Clone("Parts", "Conveyor");
                var second = loader.Clone("Parts", "Conveyor");
                var material = loader.Generate<Material>("Parts", "Looks", "Belt.mat");
                Assert.NotNull(first.transform.Find("Belt"));
                Assert.Null(loader.Clone("Parts", "Shelf"));          // not in the module
                // The bundle references are kept before unloading so their bundles can still be
                // checked afterwards.
                var models = assets["Conveyor"].bundleRef;
                var materials = assets["Looks/Belt.mat"].bundleRef;

                Object.Destroy(first);
                EngineHost.Step();                                     // GameEntry.Update's unload: one instance left
                // One clone remains, so this unload keeps the prefab asset loaded.
                loader.Unload(loader.base2Assets);
                Assert.NotNull(assets["Conveyor"].asset);
                Object.Destroy(second);
                EngineHost.Step();
                loader.Unload(loader.base2Assets);
                Assert.Null(assets["Conveyor"].asset);
                Assert.Null(models.bundle);                            // its bundle closes
                Assert.NotNull(materials.bundle);                      // the material still holds the shared bundle
                // The material is still loaded, so Generate returns the same object rather than a
                // new one.
                Assert.Same(material, loader.Generate<Material>("Parts", "Looks", "Belt.mat"));
            }
            finally
            {
                AssetLoader.Instance.base2Assets.Remove("Parts");
                Application.streamingAssetsPath = shipped;
            }
        }
    }
}
