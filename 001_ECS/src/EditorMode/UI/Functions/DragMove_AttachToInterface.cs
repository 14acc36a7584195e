/*
 * Snaps a dragged selection of equipment onto free interfaces of unselected equipment, and pulls
 * it off again. OnInitialized must run first, then OnStartDragMove once per drag to capture the
 * selection and its starting bound state, then OnUpdateDragMove every frame. A true result means
 * the selection was placed here and the caller should skip the plain drag offset. Two free
 * interfaces pair when their forwards point roughly opposite ways and the value from
 * GlobalMath.CalculateDistanceSquareXZ is under 0.64, the square of 0.8. The fields hold state
 * shared across calls, so the public check and the drag path overwrite each other's distance and
 * threshold values.
 */
using EditorMode.Model;
using System.Collections.Generic;
using UnityEngine;

namespace EditorMode.UI.Functions
{
    public class DragMove_AttachToInterface
    {
        /// <summary>
        /// The selection captured at drag start; the searches iterate this snapshot rather than
        /// querying the manager again.
        /// </summary>
        protected EquipmentManager _equipmentManager;
        protected List<BaseEquipment> _equipments;
        protected TransformGizmos _transformGizmos;
        /// <summary>
        /// True while the selection is held on an interface of an unselected equipment; in that
        /// state updates keep the selection still until the gizmo is pulled far enough away.
        /// </summary>
        private bool isNeedUnbindInterface;
        private float checkInterfaceMaxLenght;
        /// <summary>
        /// Squared snap and release radius, 0.8 * 0.8 = 0.64, compared directly against squared
        /// distances so no square root is needed.
        /// </summary>
        private float checkInterfaceMaxLenghtSqu;
        /// <summary>
        /// Scratch value holding the last squared distance computed by whichever check ran most
        /// recently.
        /// </summary>
        private float minDistanceToInterfaceSqu;
        /// <summary>
        /// Filled together with selfInterfaceOfMinDistance by a successful search: this is the
        /// unselected equipment's interface, the other is the selected one's, and
        /// SetequipmentPosByInterface uses both.
        /// </summary>
        private ModelInterface interfaceOfMinDistance;
        private ModelInterface selfInterfaceOfMinDistance;
        /// <summary>
        /// Shared scratch vector, reused for the selection center and for the release offset.
        /// </summary>
        private Vector3 t_vec3;

        public void OnInitialized(TransformGizmos t_transformGizmos, EquipmentManager t_equipmentMgr)
        {
            _transformGizmos = t_transformGizmos;
            _equipmentManager = t_equipmentMgr;
        }

        /// <summary>
        /// Snapshots the selection and starts in the held state if any selected equipment is
        /// already linked to an unselected one, so a drag that begins attached first has to break
        /// free.
        /// </summary>
        public void OnStartDragMove()
        {
            _equipments = _equipmentManager.GetTheSelectedEquipments();
            checkInterfaceMaxLenght = 0.8f;
            checkInterfaceMaxLenghtSqu = 0.8f * 0.8f;
            isNeedUnbindInterface = IsTheequipmentAttachToInterface();
        }

        public bool OnUpdateDragMove()
        {
            return SingleequipmentAttach();
        }

        /// <summary>
        /// Returns at the first free, roughly opposite pair within range between the two given
        /// equipments. It resets the shared threshold fields and overwrites
        /// minDistanceToInterfaceSqu as a side effect.
        /// </summary>
        public bool IsCanBeAttach(BaseEquipment t_Baseequipment, BaseEquipment t_targetequipment)
        {
            checkInterfaceMaxLenght = 0.8f;
            checkInterfaceMaxLenghtSqu = 0.8f * 0.8f;
            foreach (ModelInterface interface1 in t_Baseequipment.interfaces)
            {
                if (interface1.linkInterface == null)
                {
                    foreach (ModelInterface interface2 in t_targetequipment.interfaces)
                    {
                        if (interface2.linkInterface == null && CheckTheInterfaceIsCanAttach(interface1, interface2))
                        {
                            minDistanceToInterfaceSqu = GetDistanceToInterface(interface1, interface2);
                            if (minDistanceToInterfaceSqu < checkInterfaceMaxLenghtSqu)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// In the held state this returns true on every frame, so the caller leaves the selection
        /// in place, and it releases once the gizmo is more than 0.8 from the selection center.
        /// Otherwise it returns true only on the frame that snaps the selection to an interface;
        /// false means no snap, and the caller applies the normal drag offset.
        /// </summary>
        protected bool SingleequipmentAttach()
        {
            if (isNeedUnbindInterface)
            {
                t_vec3 = GetSelectedequipmentsCenterPos();
                minDistanceToInterfaceSqu = GlobalMath.CalculateDistanceSquareXZ(t_vec3, _transformGizmos.transform.position);
                // Release example: selection center (0,0,0) and gizmo at (1,0,0) give a squared
                // distance of 1, which exceeds 0.64. The links are cleared, t_vec3 becomes
                // (-1,0,0), and every selected equipment moves by (1,0,0), so the selection center
                // lands on the gizmo.
                if (checkInterfaceMaxLenghtSqu < minDistanceToInterfaceSqu)
                {
                    UnBindTheInterfacesOfSelectedequipments();
                    isNeedUnbindInterface = false;
                    t_vec3 -= _transformGizmos.transform.position;
                    foreach(BaseEquipment equipment in _equipmentManager.GetTheSelectedEquipments())
                    {
                        equipment.selfObj.transform.position -= t_vec3;
                    }
                }
                return true;
            }
            else
            {
                if (CheckCanAttachToInterfaces())
                {
                    // Entering the held state here means later frames stop following the offset
                    // until the release distance is exceeded.
                    isNeedUnbindInterface = true;
                    SetequipmentPosByInterface(interfaceOfMinDistance, selfInterfaceOfMinDistance);
                    return true;
                }
            }

            return false;
        }

        private void GetMinDistanceToInterfaces()
        {
            minDistanceToInterfaceSqu = 10000f;
            float squDisTemp;
            foreach (BaseEquipment equipment1 in _equipments)
            {
                foreach (ModelInterface interface1 in equipment1.interfaces)
                {
                    if (interface1.linkInterface == null)
                    {
                        foreach (BaseEquipment equipment2 in _equipmentManager._Equipments)
                        {
                            if (!equipment2._IsSelected)
                            {
                                foreach (ModelInterface interface2 in equipment2.interfaces)
                                {
                                    if (interface2.linkInterface == null && CheckTheInterfaceIsCanAttach(interface2, interface1))
                                    {
                                        squDisTemp = GetDistanceToInterface(interface2, interface1);
                                        if (squDisTemp < minDistanceToInterfaceSqu)
                                        {
                                            minDistanceToInterfaceSqu = squDisTemp;
                                            interfaceOfMinDistance = interface2;
                                            selfInterfaceOfMinDistance = interface1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches in this order: selected equipment, its free interfaces, unselected equipment,
        /// their free interfaces. It returns at the first facing pair under the threshold, which
        /// need not be the closest one, and records that pair for SetequipmentPosByInterface.
        /// </summary>
        private bool CheckCanAttachToInterfaces()
        {
            minDistanceToInterfaceSqu = 10000f;
            foreach (BaseEquipment equipment1 in _equipments)
            {
                foreach (ModelInterface interface1 in equipment1.interfaces)
                {
                    if (interface1.linkInterface == null)
                    {
                        foreach (BaseEquipment equipment2 in _equipmentManager._Equipments)
                        {
                            if (!equipment2._IsSelected)
                            {
                                foreach (ModelInterface interface2 in equipment2.interfaces)
                                {
                                    if (interface2.linkInterface == null && CheckTheInterfaceIsCanAttach(interface2, interface1))
                                    {
                                        minDistanceToInterfaceSqu = GetDistanceToInterface(interface2, interface1);
                                        if (minDistanceToInterfaceSqu < checkInterfaceMaxLenghtSqu)
                                        {
                                            interfaceOfMinDistance = interface2;
                                            selfInterfaceOfMinDistance = interface1;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Transform forwards are unit vectors, so the dot product is the cosine of the angle
        /// between them, and a value below -0.5 means more than 120 degrees apart. Opposite
        /// forwards give -1 and pass; perpendicular ones give 0 and fail. The test gives the same
        /// answer with its arguments swapped.
        /// </summary>
        private bool CheckTheInterfaceIsCanAttach(ModelInterface t_interface1,ModelInterface t_interface2)
        {
            if(Vector3.Dot(t_interface1.interfaceTrans.forward, t_interface2.interfaceTrans.forward) < -0.5f)
            {
                return true;
            }
            return false;
        }

        private float GetDistanceToInterface(ModelInterface t_Interface1, ModelInterface t_Interface2)
        {
            return GlobalMath.CalculateDistanceSquareXZ(t_Interface1.interfaceTrans.position, t_Interface2.interfaceTrans.position);
        }

        /// <summary>
        /// True when any selected equipment is linked to an equipment outside the selection; links
        /// between two selected equipments do not count.
        /// </summary>
        private bool IsTheequipmentAttachToInterface()
        {
            foreach (BaseEquipment equipment in _equipments)
            {
                foreach(ModelInterface interface1 in equipment.interfaces)
                {
                    if(interface1.linkInterface != null && !interface1.linkInterface.selfModel._IsSelected)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Turns the whole selection about its shared center so that bindInterface faces against
        /// baseInterface, keeping the selection's layout. It then shifts all of them together and
        /// finally links the pair through ModelInterfaceManager.
        /// </summary>
        private void SetequipmentPosByInterface(ModelInterface baseInterface,ModelInterface bindInterface)
        {
            Transform bindTrans = bindInterface.interfaceTrans;
            Transform baseTrans = baseInterface.interfaceTrans;
            // Example: if base faces +Z and bind faces +X, the target direction is -Z, and the
            // signed angle about an upward axis is +90, which turns +X onto -Z.
            float t_angle = Vector3.SignedAngle(bindTrans.forward, -baseTrans.forward, bindTrans.up);

            t_vec3 = GetSelectedequipmentsCenterPos();
            foreach (BaseEquipment equipment in _equipments)
            {
                equipment.selfObj.transform.RotateAround(t_vec3, bindTrans.up, t_angle);
            }
            // Taken after the rotation has moved bindTrans, so this offset is the remaining gap.
            Vector3 t_remainingOffset = baseTrans.position - bindTrans.position;
            foreach (BaseEquipment equipment in _equipments)
            {
                equipment.selfObj.transform.position += t_remainingOffset;
            }

            Singleton<ModelInterfaceManager>.Instance.BindEquipmentInterface(bindInterface, baseInterface);
        }

        /// <summary>
        /// Clears both ends of each link that runs from a selected equipment to an unselected one,
        /// so neither side keeps a one-sided link; links inside the selection stay.
        /// </summary>
        private void UnBindTheInterfacesOfSelectedequipments()
        {
            foreach (BaseEquipment equipment in _equipments)
            {
                foreach (ModelInterface interface1 in equipment.interfaces)
                {
                    if (interface1.linkInterface != null && !interface1.linkInterface.selfModel._IsSelected)
                    {
                        interface1.linkInterface.linkInterface = null;
                        interface1.linkInterface = null;
                    }
                }
            }
        }

        /// <summary>
        /// Plain average of the selected positions, for example (0,0,0) and (2,0,4) give (1,0,2).
        /// It divides by the count, so it expects a non-empty selection.
        /// </summary>
        private Vector3 GetSelectedequipmentsCenterPos()
        {
            Vector3 centerPos = Vector3.zero;
            foreach(BaseEquipment equipment in _equipments)
            {
                centerPos += equipment.selfObj.transform.position;
            }
            centerPos /= _equipments.Count;

            return centerPos;
        }
    }
}
