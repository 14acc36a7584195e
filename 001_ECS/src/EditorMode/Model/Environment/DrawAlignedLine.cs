/*
 * Draws a guide line between two canvas points on the GraphicTool's gizmo drawer and labels it
 * with its length in centimetres. InitializedAlignedLine must run first, because it stores the
 * tool. The first OnDrawAlignedLine call creates the line, and later calls move it and rewrite the
 * label. OnDisDrawlignedLine hides the line and label until the next draw.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace EditorMode.Model.Environment
{
    public class DrawAlignedLine
    {
        public Color32 _graphicColor;

        private GraphicTool _graphicTool;
        private bool _isDrawing;
        private int _graphicIndex;
        private Vector2 _textDefaultPos;

        public void InitializedAlignedLine(GraphicTool t_DrawGraphic)
        {
            _graphicTool = t_DrawGraphic;
            _isDrawing = false;
            _graphicColor = new Color32(0, 255, 0, 255);
            // One screen height below the origin is the label's parking spot while no line is
            // shown.
            _textDefaultPos = new Vector2(0, -Screen.height);
            _graphicTool._TextMeshPro.fontSize = 15f;
            _graphicTool._TextMeshPro.raycastTarget = false;
        }

        public void OnDrawAlignedLine(Vector3 t_startPos, Vector3 t_overPos)
        {
            if (_isDrawing)
            {
                _graphicTool._DrawGizmos.UpdateUIVertexQuad_UnLoop(_graphicIndex,new Vector3[] { t_startPos, t_overPos });
                // The length is the larger of the x and y differences, not the straight-line
                // distance. For example, (0,0) to (120,5) gives 120; with _ScreenToWorld at 0.05
                // that becomes 120 × 0.05 × 100 = 600, so the label reads "600cm".
                float length = Mathf.Max(Mathf.Abs(t_startPos.x - t_overPos.x), Mathf.Abs(t_startPos.y - t_overPos.y));
                length *= _graphicTool._ScreenToWorld*100;
                length = Mathf.RoundToInt(length);
                _graphicTool._TextMeshPro.text = length.ToString() + "cm";
                _graphicTool._TextMeshPro.rectTransform.anchoredPosition = (t_startPos + t_overPos) * 0.5f;
            }
            else
            {
                _isDrawing = true;
                // The first call only creates the graphic and keeps its index; the label is set
                // from the next call onward.
                _graphicIndex= _graphicTool._DrawGizmos.CreateTheNewGraphic_UnLoop(_graphicColor, new Vector3[] { t_startPos, t_overPos });
            }
        }
        public void OnDisDrawlignedLine()
        {
            if (_isDrawing)
            {
                _graphicTool._DrawGizmos.UpdateUIVertexQuad(_graphicIndex,false);
                // Clearing the flag sends the next OnDrawAlignedLine call back to the creation
                // branch.
                _isDrawing = false;
                _graphicTool._TextMeshPro.rectTransform.anchoredPosition = _textDefaultPos;
            }
        }
    }
}
