// The build's front ends, each with its own scene list in build order (SceneManager.BuildList): the one the start runs
// by default (its first scene, FirstScene), the legacy menu (MainInterfaceUI's UI_Control: 1 the preview, 2 the editor)
// and the editor's login scene (EditorMode's ProjectManager: 1 the editor, 2 the preview). Start(name) does the host's
// part: the player's data folder, the build's assets, the scene list, its scene 0.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    static class FrontEnds
    {
        public const string First = "first", Menu = "menu", Login = "login";

        public static Func<GameObject[]>[] Scenes(string frontEnd) => frontEnd switch
        {
            First => new Func<GameObject[]>[] { FirstScene.Load },
            Menu => new Func<GameObject[]>[] { MenuScene.Load, PreviewScene.Load, EditorScene.Load },
            Login => new Func<GameObject[]>[] { LoginScene.Load, EditorScene.Load, PreviewScene.Load },
            _ => throw new ArgumentException($"no front end '{frontEnd}': {First}, {Menu} or {Login}"),
        };

        /// <summary>Starts the front end: its scene list, the build's assets (the first scene puts them in itself), its scene 0.</summary>
        public static void Start(string frontEnd)
        {
            var scenes = Scenes(frontEnd);
            Directory.CreateDirectory(GlobalData._ScenePath);   // the scene files' folder, as the player's install holds it
            if (frontEnd != First) LegacyAssets.Add();
            SceneManager.BuildList = scenes;
            SceneManager.Load(0);
        }
    }
}
