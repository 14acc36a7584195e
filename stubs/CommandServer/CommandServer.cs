// Stand-in for the command server behind WebApi (a server that commands other machines): a local HTTP server that keeps
// the records it is sent per project and table (data sources, PLCs, blocks, points, attributes, brands, CPUs) and answers
// the add, update, delete and list commands from them, filtered and paged as asked. It starts with the system tables of
// Catalogue.json beside it (the controller brands and their CPUs), by project and table.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    public sealed class CommandServer : LocalHttpServer
    {
        static readonly Regex s_Edit = new Regex("^(Add|Update|Delete)(\\w+)Async$");
        static readonly Regex s_List = new Regex("^Get(\\w+)ListAsync$");

        readonly Dictionary<string, List<JObject>> _tables = new Dictionary<string, List<JObject>>();
        int _lastId;

        public CommandServer()
        {
            foreach (var table in JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CommandServer", "Catalogue.json"))).Properties())
                _tables[table.Name] = table.Value.ToObject<List<JObject>>();
        }

        protected override JObject Answer(string path, string body)
        {
            JObject request;
            try { request = JObject.Parse(body); }
            catch (JsonException e) { return Reply(0, "请求不是JSON: " + e.Message); }
            string command = request.Value<string>("Command") ?? "";
            string project = request.Value<string>("ProjectCode") ?? "";
            var data = request["Data"] as JObject;
            var edit = s_Edit.Match(command);
            var list = s_List.Match(command);
            if (data == null) return Reply(0, "缺少数据: " + command);
            if (edit.Success) return Edit(edit.Groups[1].Value, Table(project, edit.Groups[2].Value), data);
            if (list.Success) return List(Table(project, list.Groups[1].Value), data);
            return Reply(0, "未知命令: " + command);
        }

        List<JObject> Table(string project, string name)
        {
            string key = project + "/" + name;
            if (!_tables.TryGetValue(key, out var table)) _tables[key] = table = new List<JObject>();
            return table;
        }

        // a record's key is its first field named …ID
        static string KeyOf(JObject record) => record.Properties().FirstOrDefault(p => p.Name.EndsWith("ID", StringComparison.OrdinalIgnoreCase))?.Name;

        JObject Edit(string verb, List<JObject> table, JObject record)
        {
            string key = KeyOf(record);
            if (key == null) return Reply(0, "记录没有ID");
            if (verb == "Add")
            {
                string id = (++_lastId).ToString();
                var added = (JObject)record.DeepClone();
                added[key] = id;
                table.Add(added);
                return Reply(1, "", id);
            }
            string wanted = record.Value<string>(key);
            var kept = table.FirstOrDefault(r => r.Value<string>(key) == wanted);
            if (kept == null) return Reply(0, $"{key}={wanted} 不存在");
            if (verb == "Delete") table.Remove(kept);
            else kept.Merge(record);
            return Reply(1, "", wanted);
        }

        static JObject List(List<JObject> table, JObject query)
        {
            IEnumerable<JObject> rows = table;
            foreach (var where in query["Wheres"] as JArray ?? new JArray())
            {
                string name = where.Value<string>("PropertyName"), value = where["PropertyValue"]?.ToString() ?? "";
                switch (where.Value<string>("Rule"))
                {
                    case "=": rows = rows.Where(r => (r[name]?.ToString() ?? "") == value).ToList(); break;
                    case "CONTAINS": rows = rows.Where(r => (r[name]?.ToString() ?? "").Contains(value)).ToList(); break;
                    default: return Reply(0, "不支持的条件: " + where.Value<string>("Rule"));
                }
            }
            var all = rows.ToList();
            int size = query.Value<int?>("PageSize") ?? 10, index = query.Value<int?>("PageIndex") ?? 0;
            var page = query.Value<bool?>("IsPager") == true && size > 0 ? all.Skip(index * size).Take(size).ToList() : all;
            var reply = Reply(1, "", JsonConvert.SerializeObject(page));
            reply["ToTalCount"] = all.Count;
            reply["ToTalPages"] = size > 0 ? (all.Count + size - 1) / size : 1;
            return reply;
        }

        static JObject Reply(int result, string message, string data = "") => new JObject { ["result"] = result, ["Msg"] = message, ["Data"] = data };
    }
}
