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

        //in_source: "<ip> PORT:<port> ..."
        public void init(string in_source, List<object> list)
        {
            string[] words = in_source.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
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
            serverName = serverIP + ":" + port;
            aryName = "";
            setStatusAndStatusName("", "");
            if (list == null)
            {
                return;
            }
            foreach (object obj in list)
            {
                IDictionary<string, object> item = obj as IDictionary<string, object>;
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
            return item.TryGetValue(key, out value) && value != null ? value.ToString() : "";
        }

        public void setStatusAndStatusName(string in_status, string in_statusName)
        {
            status = in_status;
            statusName = in_statusName;
            if (in_status == "1")
            {
                stateColor = Colors.Green;
            }
            else if (in_status == "2")
            {
                stateColor = Colors.Orange;
            }
            else if (in_status == "3")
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
