/*
 * Builds one server from a text record, takes its display name from a list of name entries, and
 * colors it by a status code. As a struct, init and setStatusAndStatusName change only the
 * instance they are called on, so calling them on a copy, such as a value read from a List, leaves
 * the stored one unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace MLLoginForPC
{
    /// <summary>
    /// data\argument.ini 中的一個伺服器，名稱取自 ServerNames.ini
    /// </summary>
    public struct ServerInfo
    {
        public string serverIP;
        public string port;
        public string numberId;
        public string serverName;
        public string aryName;
        public int aryIndex;
        public string status;
        public string statusName;
        public Color stateColor;

        //record: "<ip> PORT:<port> ..."，serverNames: ServerNames.ini 的 data
        public void init(string record, List<object> serverNames)
        {
            string[] words = record.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            serverIP = words.Length > 0 ? words[0] : "";
            port = "";
            foreach (string word in words)
            {
                if (word.StartsWith("PORT:", StringComparison.OrdinalIgnoreCase))
                {
                    port = word.Substring("PORT:".Length);
                    break;
                }
            }
            numberId = "";
            // Until a name entry matches, the display name is ip:port, and status resets to ""
            // with gray.
            serverName = serverIP + ":" + port;
            aryName = "";
            setStatusAndStatusName("", "");
            if (serverNames == null)
            {
                return;
            }
            foreach (object obj in serverNames)
            {
                IDictionary<string, object> item = obj as IDictionary<string, object>;
                // The first entry whose ip and port strings both equal the parsed ones supplies
                // id, name and group; entries that are not string-keyed dictionaries are skipped.
                if (item != null && serverIP.Equals(getValue(item, "ip")) && port.Equals(getValue(item, "port")))
                {
                    numberId = getValue(item, "id");
                    serverName = getValue(item, "name");
                    aryName = getValue(item, "group");
                    break;
                }
            }
        }

        private static string getValue(IDictionary<string, object> item, string key)
        {
            object value;
            // Missing keys and null values become "", any other value its ToString.
            return item.TryGetValue(key, out value) && value != null ? value.ToString() : "";
        }

        public void setStatusAndStatusName(string status, string statusName)
        {
            this.status = status;
            this.statusName = statusName;
            // "1" green, "2" orange, "3" red; any other status, "" included, gray.
            if (status == "1")
            {
                stateColor = Colors.Green;
            }
            else if (status == "2")
            {
                stateColor = Colors.Orange;
            }
            else if (status == "3")
            {
                stateColor = Colors.Red;
            }
            else
            {
                stateColor = Colors.Gray;
            }
        }
    }
}
