// Replacement for the SmartFox 2X client (Sfs2X.SmartFox): talks to the game server over TCP in
// this project's own wire format, one JSON object a line (see Sfs2X.Util.SFSWire). A reader thread
// queues what the server sends; ProcessEvents hands the queued events to the listeners on the
// calling thread (always, whatever ThreadSafeMode says). Send writes one line and waits (at most
// 5 s) for the server's "end" line for it, so every answer is queued when Send returns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, List<EventListenerDelegate>> listeners = new Dictionary<string, List<EventListenerDelegate>>();
        readonly Queue<BaseEvent> queue = new Queue<BaseEvent>();
        readonly object sync = new object();
        TcpClient client;
        StreamWriter writer;
        bool connected;
        bool closing;
        int sent;
        int ended;

        /// <summary>
        /// The debug flag is ignored here; in SmartFox it turns on the client's debug logging.
        /// </summary>
        public SmartFox(bool debug)
        {
        }

        public bool ThreadSafeMode { get; set; }

        public User MySelf { get; private set; }

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            if (!listeners.ContainsKey(eventType))
            {
                listeners[eventType] = new List<EventListenerDelegate>();
            }
            listeners[eventType].Add(listener);
        }

        public void Connect(string host, int port)
        {
            try
            {
                // This connects synchronously and blocks the caller until the socket opens or
                // fails, whereas SmartFox connects in the background; either way listeners learn
                // the outcome only from a CONNECTION event.
                client = new TcpClient(host, port);
            }
            catch (SocketException)
            {
                Enqueue(SFSEvent.CONNECTION, new Hashtable { { "success", false } });
                return;
            }
            NetworkStream stream = client.GetStream();
            writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            connected = true;
            Enqueue(SFSEvent.CONNECTION, new Hashtable { { "success", true } });
            new Thread(() => Read(reader)) { IsBackground = true }.Start();
        }

        public void Send(IRequest request)
        {
            string line = Line(request);
            lock (sync)
            {
                if (!connected)
                {
                    return;
                }
                int wanted = ++sent;
                try
                {
                    writer.WriteLine(line);
                }
                catch (IOException)
                {
                    return;
                }
                DateTime until = DateTime.UtcNow.AddSeconds(5);
                while (connected && ended < wanted)
                {
                    TimeSpan left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                    {
                        break;
                    }
                    Monitor.Wait(sync, left);
                }
            }
        }

        public void ProcessEvents()
        {
            BaseEvent[] events;
            lock (sync)
            {
                events = queue.ToArray();
                queue.Clear();
            }
            foreach (BaseEvent evt in events)
            {
                List<EventListenerDelegate> list;
                if (listeners.TryGetValue(evt.Type, out list))
                {
                    foreach (EventListenerDelegate listener in list.ToArray())
                    {
                        listener(evt);
                    }
                }
            }
        }

        // Closes the connection; no CONNECTION_LOST is raised for it.
        public void Disconnect()
        {
            lock (sync)
            {
                if (client == null)
                {
                    return;
                }
                // SmartFox itself raises CONNECTION_LOST after Disconnect, with reason "manual";
                // here this flag makes the reader thread skip that event.
                closing = true;
                connected = false;
                Monitor.PulseAll(sync);
            }
            client.Close();
        }

        void Enqueue(string type, Hashtable args)
        {
            lock (sync)
            {
                queue.Enqueue(new SFSEvent(type, args));
            }
        }

        void Read(StreamReader reader)
        {
            string reason = "closed";
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Handle(line);
                }
            }
            catch (Exception e)
            {
                reason = e.Message;
            }
            lock (sync)
            {
                connected = false;
                Monitor.PulseAll(sync);
                if (!closing)
                {
                    queue.Enqueue(new SFSEvent(SFSEvent.CONNECTION_LOST, new Hashtable { { "reason", reason } }));
                }
            }
        }

        void Handle(string line)
        {
            using (JsonDocument doc = JsonDocument.Parse(line))
            {
                JsonElement root = doc.RootElement;
                switch (root.GetProperty("t").GetString())
                {
                    case "end":
                        lock (sync)
                        {
                            ended++;
                            Monitor.PulseAll(sync);
                        }
                        break;
                    case "login":
                        MySelf = new SFSUser(root.GetProperty("id").GetInt32(), root.GetProperty("name").GetString(), true);
                        Enqueue(SFSEvent.LOGIN, new Hashtable { { "user", MySelf } });
                        break;
                    case "login_error":
                        Enqueue(SFSEvent.LOGIN_ERROR, new Hashtable { { "errorMessage", root.GetProperty("msg").GetString() } });
                        break;
                    case "ext":
                        Enqueue(SFSEvent.EXTENSION_RESPONSE, new Hashtable { { "cmd", root.GetProperty("cmd").GetString() }, { "params", SFSWire.FromJson(root.GetProperty("p")) } });
                        break;
                    case "admin":
                        // The sender of an admin message is always null here, whereas SmartFox
                        // passes the sending administrator as a User.
                        Enqueue(SFSEvent.ADMIN_MESSAGE, new Hashtable { { "message", root.GetProperty("msg").GetString() }, { "sender", null } });
                        break;
                    case "pub":
                        // The sender here is the name as a string, whereas SmartFox puts a User
                        // under sender and also gives the Room under room, which this event lacks.
                        Enqueue(SFSEvent.PUBLIC_MESSAGE, new Hashtable { { "message", root.GetProperty("msg").GetString() }, { "sender", root.GetProperty("sender").GetString() } });
                        break;
                }
            }
        }

        static string Line(IRequest request)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream))
            {
                w.WriteStartObject();
                switch (request)
                {
                    case LoginRequest login:
                        w.WriteString("t", "login");
                        w.WriteString("user", login.UserName);
                        w.WriteString("pass", login.Password);
                        w.WriteString("zone", login.ZoneName);
                        break;
                    case ExtensionRequest ext:
                        w.WriteString("t", "ext");
                        w.WriteString("cmd", ext.Command);
                        w.WritePropertyName("p");
                        SFSWire.Write(w, (SFSObject)ext.Params);
                        w.WriteString("room", ext.Room == null ? null : ext.Room.Name);
                        break;
                    case PublicMessageRequest pub:
                        w.WriteString("t", "pub");
                        w.WriteString("msg", pub.Message);
                        break;
                }
                w.WriteEndObject();
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }
}
