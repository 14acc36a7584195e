/*
 * Lists two keyin modes, Update or Append; the default value is Update.
 */
namespace valsaTor.Extension
{
    public enum KeyinType
    {
        Update = 0,
        Append = 1,
    }
}
