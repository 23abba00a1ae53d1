/*
 * Three static logging members with no initializer, each at its default until assigned.
 */
namespace ComponentEngine
{
    public class ComponentDebuger
    {
        public static Log Log;
        public static LogWarning LogWarning;
        public static LogError LogError;
    }
}
