/*
 * Holds a deformation function ID, a repeat length per axis and twelve Transform handles for
 * corner and edge points of a model. The integer indexer exposes those twelve handles in a fixed
 * order, and DeformationTable uses it to fill them from table columns.
 */
using UnityEngine;

namespace ECS
{
    /// <summary>
    /// 变形组件
    /// </summary>
    public class DeformationComponent : BaseComponent
    {
        public string FunctionID;
        public float RepeatedLengthX;
        public float RepeatedLengthY;
        public float RepeatedLengthZ;
        public Transform Left_Front_Top_Trans;
        public Transform Right_Front_Top_Trans;
        public Transform Left_Front_Bot_Trans;
        public Transform Right_Front_Bot_Trans;
        public Transform Center_Front_Bot_Trans;

        public Transform Left_Back_Top_Trans;
        public Transform Right_Back_Top_Trans;
        public Transform Left_Back_Bot_Trans;
        public Transform Right_Back_Bot_Trans;
        public Transform Center_Back_Bot_Trans;

        public Transform Left_Center_Top_Trans;
        public Transform Right_Center_Top_Trans;

        /// <summary>
        /// Index order: 0 to 4 are front top left, top right, bottom left, bottom right and bottom
        /// centre; 5 to 9 are the same points at the back; 10 and 11 are centre top left and right.
        /// </summary>
        public Transform this[int t_index]
        {
            get
            {
                switch (t_index)
                {
                    case 0:
                        return Left_Front_Top_Trans;
                    case 1:
                        return Right_Front_Top_Trans;
                    case 2:
                        return Left_Front_Bot_Trans;
                    case 3:
                        return Right_Front_Bot_Trans;
                    case 4:
                        return Center_Front_Bot_Trans;
                    case 5:
                        return Left_Back_Top_Trans;
                    case 6:
                        return Right_Back_Top_Trans;
                    case 7:
                        return Left_Back_Bot_Trans;
                    case 8:
                        return Right_Back_Bot_Trans;
                    case 9:
                        return Center_Back_Bot_Trans;
                    case 10:
                        return Left_Center_Top_Trans;
                    case 11:
                        return Right_Center_Top_Trans;
                    // Any index outside 0 to 11, such as 12 or -1, reads Right_Center_Top_Trans,
                    // the same handle as index 11.
                    default:
                        return Right_Center_Top_Trans;
                }
            }
            set
            {
                switch (t_index)
                {
                    case 0:
                        Left_Front_Top_Trans = value;
                        break;
                    case 1:
                        Right_Front_Top_Trans = value;
                        break;
                    case 2:
                        Left_Front_Bot_Trans = value;
                        break;
                    case 3:
                        Right_Front_Bot_Trans = value;
                        break;
                    case 4:
                        Center_Front_Bot_Trans = value;
                        break;
                    case 5:
                        Left_Back_Top_Trans = value;
                        break;
                    case 6:
                        Right_Back_Top_Trans = value;
                        break;
                    case 7:
                        Left_Back_Bot_Trans = value;
                        break;
                    case 8:
                        Right_Back_Bot_Trans = value;
                        break;
                    case 9:
                        Center_Back_Bot_Trans = value;
                        break;
                    case 10:
                        Left_Center_Top_Trans = value;
                        break;
                    case 11:
                        Right_Center_Top_Trans = value;
                        break;
                    // A write to an index outside 0 to 11 is dropped without error.
                    default:
                        break;

                }
            }
        }

    }
}
