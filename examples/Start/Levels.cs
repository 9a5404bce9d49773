// The level scenes as the host builds them (written with the in-level jobs).
namespace Start
{
    public static class Levels
    {
        public static void Register() { }
        public static void BuildLevel(string scene) { }
    }
}
