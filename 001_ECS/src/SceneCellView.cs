/*
 * Forms one scroller row that fills its fixed array of SceneRowCellView slots from consecutive
 * scenes, starting at startingIndex, and forwards recycling to each slot.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class SceneCellView : EnhancedScrollerCellView
{
    [SerializeField] SceneRowCellView[] mSceneRowCellViews;

    public void UpdateUI(
        ref List<SceneData> data,
        int startingIndex,
        System.Action<SceneData> onEnterSceneCallback,
        System.Action<SceneData> onDelCallback
        )
    {
        for (var i = 0; i < mSceneRowCellViews.Length; i++)
        {
            // Positions past the end get null; with 12 scenes, startingIndex 10 and 5 slots, slots
            // 0 and 1 get scenes 10 and 11 and the rest get null.
            mSceneRowCellViews[i].UpdateUI(
                startingIndex + i < data.Count ? data[startingIndex + i] : null,
                onEnterSceneCallback,
                onDelCallback
                );
        }
    }

    public void WillRecycle()
    {
        foreach (var sceneRowCellView in mSceneRowCellViews)
        {
            sceneRowCellView.WillRecycle();
        }
    }
}
