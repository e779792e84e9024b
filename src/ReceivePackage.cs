/*
 * Wraps a command name and a SmartFox SFSObject of parameters. The command and parameters come
 * either from a received event's cmd and params entries or from addParam, which creates the object
 * on first use. Missing keys give fallbacks: getParamByKey returns an empty string and GetInt
 * returns -1000.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using Sfs2X;
using Sfs2X.Util;
using Sfs2X.Core;
using Sfs2X.Requests;

public class ReceivePackage
{
    private string command;
    private SFSObject param;
    
    public ReceivePackage()
    {
	}

    public ReceivePackage(BaseEvent evt)
    {
        command = (string)evt.Params["cmd"];
        param = (SFSObject)evt.Params["params"];
    }

    public ReceivePackage(string command)
	{
        this.command = command;
    }

    public void setCommand(string command)
    {
        this.command = command;
    }

    public void addParam(string key, string value)
    {
        if (param == null)
        {
            param = new SFSObject();
        }
        param.PutUtfString(key, value);
    }

    public void addParam(string key, int value)
    {
        if (param == null)
        {
            param = new SFSObject();
        }
        param.PutInt(key, value);
    }

    /**
     * @return the command
     */
    internal string getCommand()
    {
        return command;
    }

    /// <summary>
    /// The readers, unlike addParam, expect param to exist; a package built without an event or any
    /// addParam call has none.
    /// </summary>
    public string getParamByKey(string key)
    {
        if(param.ContainsKey(key))
        {
            return param.GetUtfString(key);
        }
        return string.Empty;
    }

    public int GetInt(string key)
    {
        if (param.ContainsKey(key))
        {
            return param.GetInt(key);
        }
        return -1000;
    }

    public bool Contain(string key)
    {
        return param.ContainsKey(key);
    }

    public void destroy()
    {

    }

}
