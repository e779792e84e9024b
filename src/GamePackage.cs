/*
 * Bundles a command string with an SFSObject of string parameters for the SmartFox client;
 * addParam and the parameterless getParam create that object when it is null.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
public class GamePackage
{
	private string command;
	public SFSObject param;
	public GamePackage(){
		
	}
	public GamePackage(string command){
		this.command = command;
	}
	public GamePackage(string command,SFSObject param){
		this.command = command;
		this.param = param;
	}
	
	public void setCommand (string command)
	{
		this.command = command;
		// Discards any earlier parameters, then stores the command under "cmd" as a UTF string.
		param = new SFSObject ();
		addParam("cmd",this.command);
		
	}
	
	public void addParam (string key, string value)
	{
		if(param==null){
			param = new SFSObject ();
			
		}
		param.PutUtfString (key, value);
	}
	
	internal string  getCommand ()
	{
		return command;
	}
	
	public SFSObject getParam(){
		if(param==null){
			param = new SFSObject ();
			
		}
		return param;
	}
	
	public string getParam (string key)
	{
		return param.GetUtfString (key);
	}
	
	
}
