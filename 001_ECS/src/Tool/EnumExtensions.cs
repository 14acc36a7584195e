/*
 * Reads EnumDescriptionAttribute by reflection from the field behind an enum value, giving either
 * a display text or a numeric ID.
 */
using System;
using System.Reflection;

namespace Tool
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum hotKey)
        {
            // The value must name a declared member; if that member lacks the attribute, its plain
            // name is returned instead.
            EnumDescriptionAttribute attribute = hotKey.GetType().GetField(hotKey.ToString()).GetCustomAttribute<EnumDescriptionAttribute>();
            if (attribute != null) return attribute.Description;
            return hotKey.ToString();
        }

        public static int GetDescriptionID(this Enum hotKey)
        {
            EnumDescriptionAttribute attribute = hotKey.GetType().GetField(hotKey.ToString()).GetCustomAttribute<EnumDescriptionAttribute>();
            // There is no fallback here, so the member must carry the attribute.
            return attribute.ID;
        }
    }

    /// <summary>
    /// Only fields, which for an enum means its members, can carry this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumDescriptionAttribute : Attribute
    {
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; private set; }

        public int ID;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="description">描述</param>
        public EnumDescriptionAttribute(string description,int id)
        {
            this.Description = description;
            this.ID = id;
        }
    }
}
