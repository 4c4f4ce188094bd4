/*
 * Debug logger that hooks the application's send and receive message events and writes each
 * command to the Unity console with a high-accuracy timestamp, unless its name is in
 * IgnoreCommand. Start fills the ignore list with frequent or bulky commands before subscribing,
 * so the filter is ready when the handlers can first run.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TestShowCommand:MonoBehaviour {
    
    /// <summary>
    /// Names are matched against name.ToString() with List.Contains, so matching is exact and
    /// case-sensitive; entries set in the inspector stay and Start appends to them.
    /// </summary>
    public List<string> IgnoreCommand;


    void Start()
    {
        IgnoreCommand.Add("Ping");
        IgnoreCommand.Add("PingBack");
        IgnoreCommand.Add("MoveTo");
        IgnoreCommand.Add("ShowAwardsKeys");
        IgnoreCommand.Add("ChangeActionStatus");
        IgnoreCommand.Add("ChangeMoveStatus");

        IgnoreCommand.Add("TypeDatas"); 
        IgnoreCommand.Add("SystemTime");
        IgnoreCommand.Add("ItemTypeGroupDatas");
        IgnoreCommand.Add("EnterGame");
        IgnoreCommand.Add("EquipTypeGroupDatas");
        IgnoreCommand.Add("EnterScene");
        IgnoreCommand.Add("BaseTypeDatas");
        IgnoreCommand.Add("SceneObjectTypeGroupDatas");
        IgnoreCommand.Add("EquipTypeGroupDatas");
        IgnoreCommand.Add("SceneComponentTypeGroupDatas");
        IgnoreCommand.Add("ItemTypeGroupDatas");
        IgnoreCommand.Add("ShopItemTypeGroupDatas");
        IgnoreCommand.Add("RotateTo");
        IgnoreCommand.Add("UpdateCharacter");
        IgnoreCommand.Add("BaseTypeVersionData");


        GameApplication.Instance.OnSendMessage += SendCommand;
        GameApplication.Instance.OnReceiveMessage += ReceiveCommand;
    }
	
    // Update is called once per frame
    void Update () {
	
	}

    public void SendCommand(object name, object parameter)
    {
        if (!IgnoreCommand.Contains(name.ToString()))
        {
            // Outgoing lines start with a left arrow and show the parameter through its ToString.
            Debug.Log("<------- " + name + ":" + parameter+" T: "+DateTimeExtension.HighAccuracyTimestamp(DateTimeExtension.Now));
        }
        
    }

    public void ReceiveCommand(object name, object parameter)
    {
        if (!IgnoreCommand.Contains(name.ToString()))
        {
            // An object[] parameter logs only its first element; any other non-null parameter logs
            // just the name, and a null parameter logs nothing.
            var rawPara = parameter as object[];
            if (rawPara != null)
            {
                Debug.Log("---> " + name + ":" + rawPara[0] + " T: " + DateTimeExtension.HighAccuracyTimestamp(DateTimeExtension.Now));
            }
            else if (parameter != null)
            {
                Debug.Log("---> " + name + " T: "+DateTimeExtension.HighAccuracyTimestamp(DateTimeExtension.Now));   
            }
        }
    }


}
