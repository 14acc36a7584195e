/*
 * Holds all goods specifications in one list and mirrors them to skuModel.json under
 * persistentDataPath/UserData as a JSON array. OnInit first creates the folder and an empty file
 * if they are missing, then loads the file. Saving a model, or deleting one that is in the list,
 * rewrites the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SyvoZo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GoodSpeciModelMgr : AbstractModel
{
    private readonly string _savePath = Application.persistentDataPath + "/UserData/";
    private const string FileName = "skuModel.json";
    private List<GoodSpecificationModel> _models = new();
    private string GetFullPath() => _savePath + FileName;

    protected override void OnInit()
    {
        if (!Directory.Exists(_savePath))
        {
            Directory.CreateDirectory(_savePath);
        }


        if (!File.Exists(GetFullPath()))
        {
            File.Create(GetFullPath()).Dispose();
        }


        var val = File.ReadAllText(GetFullPath());
        // An empty file, as on first run, leaves the list empty.
        if (!string.IsNullOrEmpty(val))
        {
            _models = JsonConvert.DeserializeObject<List<GoodSpecificationModel>>(val);
        }
    }

    public GoodSpecificationModel GetModelByID(string id)
    {
        // Returns null when no entry has this id.
        return _models.FirstOrDefault(model => model.Id.Equals(id));
    }

    /// <summary>
    /// Returns the live list, so callers see later changes without calling this again.
    /// </summary>
    public List<GoodSpecificationModel> GetAllModel() => _models;

    public void UpdateOrAddModel(GoodSpecificationModel model)
    {
        // Contains compares references because the model class does not override Equals, so an
        // edited instance already in the list is written out again but not added twice.
        if (!_models.Contains(model))
        {
            _models.Add(model);
        }
        
        if (!Directory.Exists(_savePath))
        {
            Directory.CreateDirectory(_savePath);
        }
        
        if (!File.Exists(GetFullPath()))
        {
             File.Create(GetFullPath()).Dispose();
        }
        
        File.WriteAllText(GetFullPath(), JsonConvert.SerializeObject(_models), Encoding.UTF8);
    }

    public void DeleteModel(GoodSpecificationModel model)
    {
        if (!_models.Contains(model)) return;
        _models.Remove(model);
        File.WriteAllText(GetFullPath(), JsonConvert.SerializeObject(_models), Encoding.UTF8);
    }
}
