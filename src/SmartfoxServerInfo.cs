/*
 * Holds a game server's id, address, port and zone. These can come from separate values, a
 * comma-separated string, a dictionary with ip, port and zone keys, or a dollar-separated string.
 * PackToString writes "host$9933$Zone" without the id, so the one-string constructor restores Ip,
 * Port and Zone but leaves Id null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class SmartfoxServerInfo
{
    public string Id;
    public string Ip;
    public int Port;
    public string Zone;

    public SmartfoxServerInfo()
    {

    }

    public SmartfoxServerInfo(string id, string ip, int port, string zone)
    {
        Id = id;
        Ip = ip;
        Port = port;
        Zone = zone;
    }

    public SmartfoxServerInfo(string id, string data)
    {
        Id = id;
        // Expects the parts in ip, port, zone order; any parts after the third are ignored.
        string[] split = data.Split(',');
        Ip = split[0];
        Port = Convert.ToInt32(split[1]);
        Zone = split[2];
    }

    public SmartfoxServerInfo(string id, IDictionary mapboss)
    {
        Id = id;
        Ip = mapboss["ip"].ToString();
        Port = Convert.ToInt32(mapboss["port"]);
        Zone = mapboss["zone"].ToString();
    }

    public SmartfoxServerInfo(string serverdata)
    {
        string[] split = serverdata.Split('$');
        Ip = split[0];
        Port = Convert.ToInt32(split[1]);
        Zone = split[2];
    }

    public string PackToString()
    {
        StringBuilder serverdata = new StringBuilder();
        serverdata.Append(Ip);
        serverdata.Append('$');
        serverdata.Append(Port);
        serverdata.Append('$');
        serverdata.Append(Zone);
        return serverdata.ToString();
    }
}
