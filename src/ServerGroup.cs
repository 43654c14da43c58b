/*
 * View models for the server list: a group keeps its servers in an ObservableCollection, so bound
 * lists update as servers are added or removed, while the property itself cannot be replaced.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace MLLoginForPC
{
    /// <summary>
    /// 伺服器列表中的一個分區
    /// </summary>
    public class ServerGroup
    {
        public string Name { get; set; }
        public ObservableCollection<Server> Servers { get; } = new ObservableCollection<Server>();
    }

    /// <summary>
    /// 伺服器列表中的一個伺服器
    /// </summary>
    public class Server
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public Brush StatusColor { get; set; }
    }
}
