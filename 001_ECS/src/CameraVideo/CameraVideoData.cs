/*
 * Describes one camera video: a uid that alone decides equality, a project name, a reactive path
 * name with a default label and its list of CameraData entries. It also carries a reactive
 * selection flag and a CameraVideoState that starts at Idle.
 */
using System;
using System.Collections.Generic;
using ECS;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;

namespace CameraVideo
{
    public class CameraVideoData : IEquatable<CameraVideoData>
    {
        public string uid;
        public bool Equals(CameraVideoData other)
        {
            if (other == null) return false;
            return uid.Equals(other.uid);
        }
        
        public string ProjName = "";
        
        public StringReactiveProperty PathName = new StringReactiveProperty("未命名");

        public List<CameraData> CameraDataList;
        
        public BoolReactiveProperty _Selected = new BoolReactiveProperty();
        
        public CameraVideoStateReactiveProperty _State = new CameraVideoStateReactiveProperty(CameraVideoState.Idle);
    }
}
