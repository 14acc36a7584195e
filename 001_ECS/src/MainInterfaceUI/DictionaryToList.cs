/*
 * Extension helpers that turn dictionaries and lists of project data into other collections, and
 * find where a scene or interface sits in the current project. Every converter returns null, not
 * an empty collection, for a null input, so callers must check the result. Both GetUseIndex
 * overloads read DataSave.projectManagementInterfaceDatas at DataSave.projectIndex and match
 * entries by ID string, not by reference.
 */
using System.Collections.Generic;
using System.Linq;
namespace MainInterfaceUI
{
    public static class DictionaryToList
    {
        /// <summary>
        /// Values are added in the dictionary's enumeration order; keys are dropped.
        /// </summary>
        public static List<T> ToList<T, Tkey>(this Dictionary<Tkey, T> dic)
        {
            List<T> list = null;
            if (dic != null)
            {
                list = new List<T>();

                for (int i = 0; i < dic.Count; i++)
                {
                    list.Add(dic.ElementAt(i).Value);
                }
            }
            return list;
        }

        /// <summary>
        /// When IDs repeat, the first item wins and later ones are skipped; for example, items A
        /// and B with ID "1" give a dictionary holding only "1" → A. A null ID makes ContainsKey
        /// throw ArgumentNullException.
        /// </summary>
        public static Dictionary<string, ScenarioManagementData> ToDictionary(this List<ScenarioManagementData> list)
        {
            Dictionary<string, ScenarioManagementData> dic = null;
            if (list != null)
            {
                dic = new Dictionary<string, ScenarioManagementData>();
                for (int i = 0; i < list.Count; i++)
                {
                    if (!dic.ContainsKey(list[i].ID))
                    {
                        dic.Add(list[i].ID, list[i]);
                    }
                }
            }
            return dic;
        }

        /// <summary>
        /// Keeps list order, duplicates and nulls, so index i of the result matches index i of the
        /// list; GetUseIndex relies on that.
        /// </summary>
        public static List<string> GetID(this List<ScenarioManagementData> list)
        {
            List<string> ids = null;
            if (list != null)
            {
                ids = new List<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    ids.Add(list[i].ID);
                }
            }
            return ids;
        }

        public static List<string> GetName(this List<ScenarioManagementData> list)
        {
            List<string> names = null;
            if (list != null)
            {
                names = new List<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    names.Add(list[i].Name);
                }
            }
            return names;
        }

        public static List<string> GetID(this List<InterfaceManagementData> list)
        {
            List<string> ids = null;
            if (list != null)
            {
                ids = new List<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    ids.Add(list[i].ID);
                }
            }
            return ids;
        }

        public static List<string> GetName(this List<InterfaceManagementData> list)
        {
            List<string> names = null;
            if (list != null)
            {
                names = new List<string>();
                for (int i = 0; i < list.Count; i++)
                {
                    names.Add(list[i].Name);
                }
            }
            return names;
        }

        /// <summary>
        /// With isAll true it searches the project's full scene list, and with false the in-use
        /// subset in UseInformation. It returns the first index whose ID equals data.ID, or -1 when
        /// the list is null or nothing matches. The ?. guards cover only a null project entry or a
        /// null UseInformation; an out-of-range projectIndex still throws.
        /// </summary>
        public static int GetUseIndex(this ScenarioManagementData data, bool isAll = true)
        {
            List<ScenarioManagementData> list;
            if (isAll)
            {
                list = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.scenes;
            }
            else
            {
                list = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.scenes;
            }
            if (list != null)
            {
                // Indexes into the ID list equal indexes into the scene list because GetID keeps
                // order.
                List<string> strs = list.GetID();
                for (int i = 0; i < strs.Count; i++)
                {
                    if (strs[i] == data.ID)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as the scene overload, but over the full interface list or
        /// UseInformation.interfaces; it returns -1 when the list is null or no ID matches.
        /// </summary>
        public static int GetUseIndex(this InterfaceManagementData data, bool isAll = true)
        {
            List<InterfaceManagementData> list;
            if (isAll)
            {
                list = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.interfaces;
            }
            else
            {
                list = DataSave.projectManagementInterfaceDatas[DataSave.projectIndex]?.UseInformation?.interfaces;
            }

            if (list != null)
            {
                List<string> strs = list.GetID();
                for (int i = 0; i < strs.Count; i++)
                {
                    if (strs[i] == data.ID)
                    {
                        return i;
                    }
                }

            }
            return -1;
        }
    }
}
