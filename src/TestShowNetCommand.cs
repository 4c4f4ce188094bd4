/*
 * Console logger for network traffic that subscribes to the application's send and receive events
 * and skips Ping and PingBack. Every other command is logged with a minute-second timestamp and
 * its payload pretty-printed by JsonHelper.FormatJson. Awake keeps the component alive across
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class TestShowNetCommand:MonoBehaviour {
    
    public List<string> IgnoreCommand;


    void Start()
    {
        IgnoreCommand.Add("Ping");
        IgnoreCommand.Add("PingBack");

        GameApplication.Instance.OnSendMessage += SendCommand;
        GameApplication.Instance.OnReceiveMessage += ReceiveCommand;
    }


    private void SendCommand(object name, object parameter)
    {
        string commandName = name.ToString();
        if (!IgnoreCommand.Contains(commandName))
        {
            // A null parameter gives an empty body, so the log ends with a bare newline after the
            // header.
            string jsonPara = parameter == null ? string.Empty : JsonHelper.FormatJson(parameter.ToString());
            string showStr = string.Format("Send=====>{0} T:{2}\n{1}", commandName, jsonPara, getTimeNow());
            Debug.Log(showStr);
        }
    }

    private void ReceiveCommand(object name, object parameter)
    {
        string commandName = name.ToString();
        if (!IgnoreCommand.Contains(commandName))
        {
            string jsonPara = string.Empty;
            string showStr=string.Empty;
            // Only an object[] payload yields a body, built from its first element; otherwise the
            // header is logged alone.
            if (getRecJsonPara(out jsonPara, parameter))
            {
                showStr = string.Format("Rec<====={0} T:{2}\n{1}", commandName, jsonPara, getTimeNow());
                
            }
            else
            {
                showStr = string.Format("Rec<====={0} T:{1}", commandName, getTimeNow());
            }
            Debug.Log(showStr);
        }
    }

    private string getTimeNow()
    {
        // For example, 7 minutes and 5.1234 seconds past the hour prints as 07:05:1234; hours are
        // left out.
        return  System.DateTime.Now.ToString("mm:ss:ffff"); 
    }


    private bool getRecJsonPara(out string jsonPara,object rawParaObject)
    {
        jsonPara = null;
        var rawPara = rawParaObject as object[];
        if (rawPara == null)
        {
            return false;
        }

        jsonPara = JsonHelper.FormatJson(rawPara[0].ToString());

        return true;
    }



    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

}
