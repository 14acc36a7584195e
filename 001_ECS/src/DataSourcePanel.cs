/*
 * Panel that remembers the last chosen data source, PLC connection, data block and collection
 * point. The selections are static, so every instance and every reader of the static properties
 * share the same values. OnEnter hands entry on to the switch control after the base panel's own
 * handling.
 */
using System.Collections.Generic;
using SyvoZo;

public class DataSourcePanel : BasePanel
{
    public SwitchDataSourcePanelControl _SwitchDataSourcePanelControl;
    static DataSource currentDataSource = null;
    static PLCPath currentPLCPath = null;
    static PLCData currentPLCData = null;
    static CollectData currentCollectData = null;
    List<DataSource> dataSourceList;

    public static DataSource DataSource
    {
        get { return currentDataSource; }
    }

    public static PLCPath PLCPath
    {
        get { return currentPLCPath; }
    }

    public static PLCData PLCData
    {
        get { return currentPLCData; }
    }

    public static CollectData CollectData
    {
        get { return currentCollectData; }
    }

    public void SetChoseDataSource(DataSource dataSource)
    {
        // Null is ignored here and in the other setters, so a selection can be replaced but not
        // cleared through them.
        if (dataSource != null)
        {
            currentDataSource = dataSource;
        }
    }

    public void SetChosePLCPath(PLCPath plc)
    {
        if (plc != null)
        {
            currentPLCPath = plc;
        }
    }

    public void SetChosePlcData(PLCData plc)
    {
        if (plc != null)
        {
            currentPLCData = plc;
        }
    }

    public void SetChoseCurrentCollectData(CollectData collectData)
    {
        if (collectData != null)
        {
            currentCollectData = collectData;
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        _SwitchDataSourcePanelControl.Call_OnEnterThisPanel();
    }
}
