/*
 * Holds saved-data constants. Its one enum numbers the deformation handlers, one for each kind of
 * shelf, conveyor, lift, vehicle or machine.
 */
namespace MSDLL
{
    public static class SavedData
    {
        /// <summary>
        /// Index of the deformation handler in DeformationSystem; the number is the
        /// "DeformationFunc" column of DeformationComponent.csv.
        /// </summary>
        public enum E_DeformationFunc
        {
            /// <summary>
            /// Values run from 0 without gaps, so each number is a handler index. Inserting a
            /// member mid-list would shift every later index and map saved csv rows to the wrong
            /// handler.
            /// </summary>
            scale = 0,
            stackerFrameShelves = 1,
            linearRgv = 2,
            stackerPlaneShelves = 3,
            doubleChainMachineStation2 = 4,
            rollerConveyorMachine = 5,
            rollerTransferMachine = 6,
            areaBox = 7,
            groundStacking = 8,
            groundFrameShelves = 9,
            threeChainMachine = 10,
            threeChainTransferMachine = 11,
            wrappingMachine = 12,
            chainPlates = 13,
            trayLiftingMachine = 14,
            baseRollerConveyorMachine = 15,
            groundLiftingMachine = 16,
            forksRollerGroundLifting = 17,
            doubleChainMachine1 = 18,
            rotateConveyors = 19,
            palletizerMachine = 20,
            circularRgv = 21,
            boxTypeLifting = 22,
            curveRollerMachine = 23,
            curveBeltMachine = 24,
            multiDirShelves = 25,
            variableRgvShelves = 26,
            telescopicPlatesMachine = 27,
            trayLiftingMachine_nonSwitch = 28,
            miniloadShelves = 29,
            multiRgvShelves = 30,
            planeShelves = 31,
            ctu = 32,
            spiralElevator = 33,
            ScanningDoor = 34,
            WeighingMeasuringMachine = 35,
            MecanumWheelSorter = 36,
            /// <summary>
            /// The highest index is 37, so 38 handlers are numbered.
            /// </summary>
            agvParking = 37,
        }
    }
}
