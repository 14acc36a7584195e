/*
 * Right-click context menu built from the existing children of toggleGroup, whose first child
 * serves as the template. Update opens the menu on a right press when the pointer is not over UI
 * and the play-mode query returns None; otherwise it closes it. OpenWindow builds the entries
 * once, then enables each one from the state of a linked left-panel toggle or from the selected
 * entity count. It hides the menu if no entry is usable, and otherwise places it at the cursor.
 * Clicking an entry builds and runs its action, then closes the menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ECS;
using SyvoZo;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MainInterfaceUI
{
public class UI_RightClickPopUpWindow : MonoBehaviour,IController
{
	bool isInit = false;
	public RectTransform sceneWindow
	{
		get { return this.GetComponent<RectTransform>(); }
	}
	/// <summary>
	/// Keyed by each entry's buttonName; the click handlers look up entries by this key and by
	/// position.
	/// </summary>
	Dictionary<string,ToggleData> toggles =new Dictionary<string, ToggleData>();
	public RectTransform selectWindow;
	
	/// <summary>
	/// First child of toggleGroup, copied when an entry index has no child yet.
	/// </summary>
	GameObject togglePF;
	public RectTransform toggleGroup;
	public RectTransform background;
	/// <summary>
	/// Count of entries that are active and interactable, recomputed on every OpenWindow.
	/// </summary>
	int openButton = 0;
	/// <summary>
	/// 右键弹出栏可以防止外界打开，通过这个进行控制
	/// </summary>
	public bool useRightMouseButtonDown = true;
	/// <summary>
	/// 此工具可以联动左侧物表Toggle， 效验其状态，放置错误操作
	/// </summary>
	public ToggleGroupControl linkageButton;
	
	/// <summary>
	/// Height is 18 per active child plus 10; for example, 8 active children give 18*8+10 = 154.
	/// Width is left unchanged.
	/// </summary>
	private void UpdateBackground()
	{
		if (background == null)
		{
			return;
		}
		int count = 0;
		for (int i = 0; i < toggleGroup.transform.childCount; i++)
		{
			if (toggleGroup.transform.GetChild(i).gameObject.activeSelf)
			{
				count++;
			}
		}

		float size = 18 * count + 5f + 5f;
		background.sizeDelta =new Vector2(background.sizeDelta.x,size);
	}

	
	public void AddTogglesData()
	{
		//初始化按钮用于调整
		this.togglePF = toggleGroup.transform.GetChild(0).gameObject;
		
		// Each index is a child position in toggleGroup, so entries must be added in order 0, 1, 2
		// and so on.
		AddData(0,"DongJie","锁定");
		AddState(toggles["DongJie"],StatesManager.E_StateType.State_Freeze);
		toggles["DongJie"].min = 1;
			
		AddData(1,"DongJieQiYu","锁定其余");
		toggles["DongJieQiYu"].min = 1;
		AddState(toggles["DongJieQiYu"],StatesManager.E_StateType.State_FreezeOthers);
			
		AddData(2,"JieDong","解锁");
		toggles["JieDong"].onlyAllowToOpen.Add(0);
		AddState(toggles["JieDong"],StatesManager.E_StateType.State_Unfreeze);
			
		AddData(3,"PingYi","平移");
		AddData(4,"XuanZhuan","旋转");
		AddData(5,"BianJi","尺寸调整");
		AddData(6,"FuZhi","复制(Ctrl+c)");
		AddData(7,"ShanChu","删除(delete)");
			
		for (int i = 0; i < toggles.Count; i++)
		{
			// Copies the loop variable so each closure keeps its own index instead of the final
			// value.
			int saveI = i;
			toggles.ElementAt(i).Value.thisButtonButton.onClick.AddListener(() =>
			{
				// Dispatches by the entry's name, which rebuilds the action before running it.
				ClickButton(toggles.ElementAt(saveI).Value.name);
				CloseWindwo();
			});
		}
	}

	void AddData(int childCound ,string key ,string text)
	{
		// Reuses child childCound or appends a copy of the template. An appended copy sits at that
		// index only when indices are added without gaps. Adding a key twice throws in
		// toggles.Add.
		AddNewToggle(childCound);
		Button button = toggleGroup.transform.GetChild(childCound).GetComponent<Button>();
		ToggleData toggleData = AddNewToggle(button,button.GetComponentInChildren<TMP_Text>(),key,text);
		toggles.Add(toggleData.name,toggleData);
	}
	/// <summary>
	/// 生成新的按钮，避免反复加载生成，使用,默认生成一个否则每次都会重新生成
	/// </summary>
	/// <returns></returns>
	private GameObject AddNewToggle(int i)
	{
		// Returns null until togglePF is set; AddTogglesData sets it before the first call.
		if (toggleGroup!= null&&togglePF != null)
		{
			GameObject bottun;
			//判断组件下是否已经有了所需组件，无则生成
			if (this.toggleGroup.transform.childCount > i)
			{
				bottun = this.toggleGroup.transform.GetChild(i).gameObject;
			}
			else
			{
				bottun = GameObject.Instantiate(togglePF);
			}
			bottun.transform.SetParent(toggleGroup.transform);
			bottun.transform.localPosition = Vector3.zero;
			bottun.transform.localScale = Vector3.one;
			return bottun;
		}

		return null;
	}
	/// <summary>
	/// 根据ToggleData控制按钮，添加监听等
	/// </summary>
	/// <param name="button"></param>
	/// <param name="text"></param>
	/// <param name="toggleKey"></param>
	/// <param name="toggleText"></param>
	private ToggleData AddNewToggle(Button button, TMP_Text text ,string toggleKey, string toggleText)
	{
		if (button != null)
		{
			
			if (button.GetComponent<ToggleData>() == null)
			{
				button.AddComponent<ToggleData>();
			}
			
			ToggleData toggleData = button.GetComponent<ToggleData>();
			toggleData.buttonText = toggleText;
			toggleData.text =text;
			toggleData.buttonName = toggleKey;
			toggleData.thisButtonButton = button;
			// Setting name on the component renames its GameObject to the key.
			toggleData.name = toggleData.buttonName;
			toggleData.text.text = toggleData.buttonText;

			return toggleData;
		}

		return null;
	}

	private void AddState(ToggleData t , StatesManager.E_StateType state)
	{
		t.inState = state;
		
	}

	private void AddAction(ToggleData t )
	{
		// A non-null result means this entry mirrors a left-panel toggle, so clicking it switches
		// that toggle on instead of changing states itself.
		ToggleData linkButton = linkageButton.isHaveToggle(t.name);
		if (linkButton!= null )
		{
			t.action = new Action(() =>
			{
				linkButton.thisToggleToggle.isOn =true;
			});
			return;
		}
		// Enters the state and exits it at once, so the entry acts as a one-shot command.
		t.action = new Action(() =>
		{
			InStates(t.inState);
			OutStates(t.inState);
		});
	}

	private void InStates(StatesManager.E_StateType state)
	{
		
		
		Singleton<StatesManager>.Instance.Call_EnterTheTargetState(state);
	}

	private void OutStates(StatesManager.E_StateType state)
	{
		Singleton<StatesManager>.Instance.Call_ExitTheTargetState(state);
	}
	public void CloseWindwo()
	{
		selectWindow.gameObject.SetActive(false);
	}

	public void InitWindows()
	{
		
		if(!isInit)
		{
			// Entries are built once; later calls only resize the background and look for
			// linkageButton.
			AddTogglesData();
			CloseWindwo();
			isInit = true;
		}

		UpdateBackground();
		// InitButton and AddAction call linkageButton directly, so a ToggleGroupControl must exist
		// in the scene.
		if (linkageButton == null)
		{
			linkageButton=FindObjectOfType<ToggleGroupControl>();
		}
		//每次打开都更新一次
		
	}

	/// <summary>
	/// 根据索引值找到按钮的监听执行
	/// </summary>
	/// <param name="value"></param>
	private void ClickButton(int value)
	{
		// Only the upper bound is checked, and the stored action is run without being rebuilt.
		if (value < toggles.Count)
		{
			toggles.ElementAt(value).Value?.action();
		}
	}
	/// <summary>
	/// 根据按钮名称进行监听执行
	/// </summary>
	/// <param name="value"></param>
	private void ClickButton(string value)
	{
		if (toggles.ContainsKey(value))
		{
			// The action is rebuilt on each click, so the link check reflects the current
			// left-panel toggles.
			AddAction(toggles[value]);
			toggles[value]?.action();
		}
	}
	

	/// <summary>
	/// 打开右键菜单，初始化设置，显示打开的按钮的状态
	/// </summary>
	public void OpenWindow()
	{
		InteractionsSystem interactionsSystem = Singleton<Coordinator>.Instance.GetSystem<InteractionsSystem>();
		InitWindows();
		//确保每次开启时需要重新判断状态
		this.openButton = 0;
		for (int i = 0; i < toggles.Count; i++)
		{
			ToggleData t = toggles.ElementAt(i).Value;
			// The number of selected entities decides which unlinked entries are enabled.
			InitButton(t, interactionsSystem.selectedEntities.Count);
		}

		for (int i = 0; i < toggles.Count; i++)
		{
			ToggleData t = toggles.ElementAt(i).Value;
			if (t.gameObject.activeSelf && t.thisButtonButton.interactable)
			{
				openButton++;
			}
		}
		//打开之后再判断，减少位置歪曲
		if (openButton<1)
		{
			CloseWindwo();
			return;
		}
		//都不符合则无法打开
		SetOpenWindowsPos();
		selectWindow.gameObject.SetActive(true);
		
	}

	private void SetOpenWindowsPos()
	{
		Vector2 pos = Input.mousePosition;
		Debug.Log($"screen w:{Screen.width}, h:{Screen.height}" );
		Debug.Log($"click pos x:{pos.x},pos y:{pos.y}" );
		// Converts screen pixels to coordinates centred on the screen: a click at (1000,300) on
		// 1920x1080 gives (40,-240), then (45,-240) after the 5-pixel shift. This equals the local
		// position only when the parent space is screen-centred at one unit per pixel.
		var posx = Input.mousePosition.x - Screen.width/2f;
		var posy = Input.mousePosition.y - Screen.height/2f;
		var clickPos =new Vector2(posx+5,posy);
		selectWindow.localPosition = clickPos;
	}

	/// <summary>
	/// 按钮显示状态控制
	/// </summary>
	/// <param name="t"></param>
	/// <param name="clickNum"></param>
	public void InitButton(ToggleData t ,int clickNum)
	{
		//打开按钮监听
		//先判断是否与物表联动，否则判断
		ToggleData linkb = linkageButton.isHaveToggle(t.name);
		if (linkb != null)
		{
			// Linked entries copy the linked toggle's interactable state and keep their current
			// colours.
			t.thisButtonButton.interactable = linkb.thisToggleToggle.interactable;
		}
		else
        {
			ChangeToogleEnabled(t, clickNum);
        }


	}
	
	private void ChangeToogleEnabled(ToggleData t , int index)
	{
		
		if (t != null)
		{
			//如果设置响应区间则进入条件判断
			
			if (linkageButton.ToggleIsEnabled(t,index))
			{
				SetInteractable(t, true);
			}
			else
			{
				SetInteractable(t, false);
			}
		}
		
	}

   

	/// <summary>
	/// Disabled entries fade their images and text to 0.4 alpha; enabled entries return to full
	/// alpha.
	/// </summary>
	public void SetInteractable(ToggleData t, bool isOn)
	{
		t.thisButtonButton.interactable = isOn;
        if (t.clickImage != null&&t.clickImage.Count>0)
        {
            for (int i = 0; i < t.clickImage.Count; i++)
            {
				if (t.clickImage[i] != null)
				{
					t.clickImage[i].color = isOn ? new Color(1 , 1 , 1 , 1 ) : new Color(1 , 1 , 1 , 0.4f ) ;
				}
            }
        }
		
		Color c = t.text.color;
		c.a = isOn ? 1 : 0.4f;
		t.text.color = c;
		
	}
	

	private void OnRightMoseButtonDown()
	{
		if (useRightMouseButtonDown&&Input.GetMouseButtonDown(1))
		{
			// The menu opens only outside UI and only when the play-mode query reports None; every
			// other right press closes it.
			if (!EventSystem.current.IsPointerOverGameObject() && this.SendQuery(new QueryAPI.QueryPlayMode()).Result == E_PlayMode.None)
			{
				OpenWindow();
			}
			else
				CloseWindwo();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		this.OnRightMoseButtonDown();
    }

	public IArchitecture GetArchitecture()
	{
		// Supplies the architecture that SendQuery uses.
		return UIArch.Interface;
	}
}
}
