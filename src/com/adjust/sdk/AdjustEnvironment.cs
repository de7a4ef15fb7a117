/*
 * Adjust SDK environments, where Sandbox is 0 and Production is 1.
 */
namespace com.adjust.sdk {
    public enum AdjustEnvironment {
        Sandbox,
        Production,
    }
}
