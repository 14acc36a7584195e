/*
 * Manages projects as subfolders of GlobalData._ProjectPath and scenes as the .zh files directly
 * inside them, each with an optional .png picture of the same name beside it. GetProjectDatas and
 * UpdateProjectData rebuild project and scene lists from the file system. The create, rename, copy
 * and delete methods act on folders and files directly, and several of them catch exceptions and
 * return false. ChangeProjectName refreshes the cached static list after moving a folder; the
 * other changes leave it as it is until GetProjectDatas is called again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One scene file; ImagePath is empty when no matching .png exists.
/// </summary>
public class SceneData
{
    public string ImagePath;
    public string ScenePath;
    public DateTime ChangeTime;
}
public class ProjectData
{
    public List<SceneData> scenetDatas;
    public string ProjectPath;
    public string ProjectName;
    public DateTime LastTime;
    public DateTime CreateTime;
}
public static class ProjectSystem
{
    private static List<ProjectData> projectDatas = new List<ProjectData>();

    /// <summary>
    /// 创建一个空的项目
    /// </summary>
    /// <param name="projectName"></param>
    /// <returns>false:项目名冲突 或 创建失败</returns>
    public static bool CreateProject(string projectName)
    {
        // Paths are built by plain concatenation, so _ProjectPath must end with a separator; an
        // existing folder of that name counts as a name clash.
        if (Directory.Exists(GlobalData._ProjectPath + projectName))
        {
            return false;
        }
        try
        {
            // Any exception from creating the folder is turned into false.
            Directory.CreateDirectory(GlobalData._ProjectPath + projectName);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 修改项目名
    /// </summary>
    /// <param name="newName"></param>
    /// <param name="projectData"></param>
    /// <returns></returns>
    public static bool ChangeProjectName(string newName, ProjectData projectData)
    {
        if (Directory.Exists(GlobalData._ProjectPath + newName))
        {
            return false;
        }
        // The old folder is found by ProjectName, not ProjectPath, under the same root.
        if (!Directory.Exists(GlobalData._ProjectPath + projectData.ProjectName))
        {
            return false;
        }
        Directory.Move(GlobalData._ProjectPath + projectData.ProjectName, GlobalData._ProjectPath + newName);
        // Reloads the cached project list; the caller's ProjectData still holds the old name and
        // path.
        GetProjectDatas();
        return true;
    }

    /// <summary>
    /// 复制场景文件
    /// </summary>
    /// <param name="originFilePath"></param>
    /// <param name="targetFilePath"></param>
    /// <returns></returns>
    public static bool CopySceneFile(string originFilePath, string targetFilePath)
    {
        try
        {
            // While the target exists, a timestamp is appended before the extension: an existing
            // "scene.zh" becomes "scene_yyyyMMddHHmmss.zh", and if that name also exists, another
            // stamp is appended to it.
            while (File.Exists(targetFilePath))
            {
                string originFileName = Path.GetFileNameWithoutExtension(targetFilePath);
                string extension = Path.GetExtension(targetFilePath);
                string newFileName = originFileName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + extension;
                targetFilePath = Path.Combine(Path.GetDirectoryName(targetFilePath), newFileName);
            }
            File.Copy(originFilePath, targetFilePath,true);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// 删除项目
    /// </summary>
    /// <param name="projectName"></param>
    /// <returns>false:项目使用中 或 项目路径不存在</returns>
    public static bool DeleteProject(string projectName)
    {
        try
        {
            // Deletes recursively; any exception, for example a missing folder, gives false.
            Directory.Delete(GlobalData._ProjectPath + projectName, true);
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 删除场景
    /// </summary>
    /// <param name="sceneData"></param>
    public static bool DeleteScene(SceneData sceneData)
    {
        // Returns false only when the scene file is missing. The picture is removed only along
        // with the scene, and a missing picture is not an error.
        if (File.Exists(sceneData.ScenePath))
        {
            File.Delete(sceneData.ScenePath);
            if (File.Exists(sceneData.ImagePath))
            {
                File.Delete(sceneData.ImagePath);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// 更新单个ProjectData的内容
    /// </summary>
    /// <returns></returns>
    public static ProjectData UpdateProjectData(ProjectData data)
    {

        // Builds a new ProjectData from the folder at data.ProjectPath and leaves the passed
        // object unchanged. Only files directly in that folder are read, and a missing folder
        // throws.
        string[] sceneFiles = Directory.GetFiles(data.ProjectPath);
        ProjectData projectDatas = new ProjectData();
        projectDatas.ProjectPath = data.ProjectPath;
        projectDatas.LastTime = File.GetLastWriteTime(data.ProjectPath);
        projectDatas.CreateTime = File.GetCreationTime(data.ProjectPath);
        projectDatas.scenetDatas = new List<SceneData>();
        // Separators are trimmed first so that "Root/Demo/" yields "Demo" rather than an empty
        // name.
        projectDatas.ProjectName = Path.GetFileName(data.ProjectPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        foreach (string path in sceneFiles)
        {
            if (path.EndsWith(".zh"))
            {
                SceneData sceneData = new SceneData();
                sceneData.ScenePath = path;
                // The picture path swaps .zh for .png, so "Demo/s1.zh" looks for "Demo/s1.png".
                sceneData.ImagePath = path.Replace(".zh", ".png");
                if (!File.Exists(sceneData.ImagePath))
                {
                    sceneData.ImagePath = "";
                }
                sceneData.ChangeTime = File.GetLastWriteTime(path);
                projectDatas.scenetDatas.Add(sceneData);
            }
        }
        return projectDatas;
    }
    /// <summary>
    /// 存储场景到本地
    /// </summary>
    /// <param name="projectPath"></param>
    /// <param name="scenePath"></param>
    /// <returns></returns>
    public static bool SaveSceneData(string projectPath, string scenePath)
    {
        try
        {
            // With scenePath "s1", the picture is written to projectPath + "/s1.png" and "s1.zh"
            // is passed to the binary save.
            scenePath = scenePath + ".zh";
            //截图
            CameraAni.Instance.Screenshot(projectPath + "/" + scenePath.Replace(".zh", ".png"));

            //二进制文件存储
            Singleton<BinaryFileManager>.Instance.SaveSceneDataToBin(projectPath, scenePath);

        }
        catch (Exception ex)
        {
            // Exceptions from the screenshot or the binary save are logged and turned into false.
            Debug.LogError(ex.Message);
            return false;
        }
        return true;
    }
    /// <summary>
    /// 获取项目文件全部数据
    /// </summary>
    public static List<ProjectData> GetProjectDatas()
    {
        projectDatas = new List<ProjectData>();
        // A missing root gives an empty list, which also becomes the cached list.
        if (!Directory.Exists(GlobalData._ProjectPath))
        {
            return projectDatas;
        }
        // Each direct subfolder is one project; its scenes are collected the same way as in
        // UpdateProjectData.
        string[] projects = Directory.GetDirectories(GlobalData._ProjectPath);
        //遍历全部项目
        foreach (string projectPath in projects)
        {
            //文件夹下所有文件
            string[] sceneFiles = Directory.GetFiles(projectPath);
            ProjectData projectData = new ProjectData();
            projectData.ProjectPath = projectPath;
            projectData.LastTime = File.GetLastWriteTime(projectPath);
            projectData.CreateTime = File.GetCreationTime(projectPath);
            projectData.scenetDatas = new List<SceneData>();
            projectData.ProjectName = Path.GetFileName(projectPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            foreach (string path in sceneFiles)
            {
                if (path.EndsWith(".zh"))
                {
                    SceneData sceneData = new SceneData();
                    sceneData.ScenePath = path;
                    sceneData.ImagePath = path.Replace(".zh", ".png");
                    if (!File.Exists(sceneData.ImagePath))
                    {
                        sceneData.ImagePath = "";
                    }
                    sceneData.ChangeTime = File.GetLastWriteTime(path);
                    projectData.scenetDatas.Add(sceneData);
                }
            }
            projectDatas.Add(projectData);
        }
        return projectDatas;
    }
    /// <summary>
    /// 返回某个场景的名称
    /// </summary>
    /// <param name="sceneData"></param>
    /// <returns></returns>
    public static string GetSceneName(this SceneData sceneData)
    {
        // Usable as an extension method; null data or an empty path gives an empty string.
        if (sceneData == null || string.IsNullOrEmpty(sceneData.ScenePath))
        {
            return string.Empty;
        }

        // 确保使用正确的路径分隔符
        var normalizedPath = sceneData.ScenePath.Replace('\\', '/');
        // Backslashes are turned into forward slashes first, so "D:\Proj\s1.zh" gives "s1" on any
        // platform.
        return Path.GetFileNameWithoutExtension(normalizedPath);
    }

    public static bool RenameSceneName(SceneData sceneData, string newName)
    {
        try
        {
            if (File.Exists(sceneData.ScenePath))
            {
                // The new name keeps the old extension and folder: renaming "Demo/s1.zh" to "s2"
                // targets "Demo/s2.zh", and an existing file there gives false.
                string newScenePath = Path.Combine(Path.GetDirectoryName(sceneData.ScenePath), newName + Path.GetExtension(sceneData.ScenePath));
                if (File.Exists(newScenePath))
                {
                    return false;
                }
                File.Move(sceneData.ScenePath, newScenePath);
                sceneData.ScenePath = newScenePath;
                // The picture follows the scene to the matching .png name, and both paths in the
                // SceneData are updated in place.
                if (File.Exists(sceneData.ImagePath))
                {
                    string newImagePath = sceneData.ScenePath.Replace(".zh", ".png");
                    File.Move(sceneData.ImagePath, newImagePath);
                    sceneData.ImagePath = newImagePath;
                }
            }
            else
            {
                return false;
            }
        }
        catch
        {
            // Any exception, including one from the picture move after the scene has already
            // moved, gives false.
            return false;
        }
        return true;
    }
    /// <summary>
    /// 修改项目名称
    /// </summary>
    /// <param name="projectData"></param>
    /// <param name="newName"></param>
    /// <returns></returns>
    public static bool RenameProject(ProjectData projectData, string newName)
    {
        if (Directory.Exists(projectData.ProjectPath))
        {
            // Trimming keeps GetDirectoryName from returning the project folder itself when the
            // path ends with a separator.
            string trimmedPath = projectData.ProjectPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string newProjectPath = Path.Combine(Path.GetDirectoryName(trimmedPath), newName);
            // Unlike most methods here, exceptions from Directory.Move, such as an existing folder
            // with the new name, reach the caller, and the ProjectData is not updated.
            Directory.Move(projectData.ProjectPath, newProjectPath);
            return true;
        }
        return false;
    }
    /// <summary>
    /// 返回项目首页图标
    /// </summary>
    /// <returns></returns>
    public static string GetProjectImg(ProjectData projectData)
    {
        if (projectData.scenetDatas != null && projectData.scenetDatas.Count > 0)
        {
            // Starts from the first scene and switches to a later-changed one only if that scene's
            // picture exists. If none does, the first scene's ImagePath is returned, even when it
            // is empty.
            SceneData sceneData = projectData.scenetDatas[0];
            foreach (var item in projectData.scenetDatas)
            {
                if (File.Exists(item.ImagePath))
                {
                    if (item.ChangeTime > sceneData.ChangeTime)
                    {
                        sceneData = item;
                    }
                }
            }
            return sceneData.ImagePath;
        }
        // No scenes, or a null list, give an empty string.
        return "";
    }
}
