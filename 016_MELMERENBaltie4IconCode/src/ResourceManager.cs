/*
 * An empty class with only a parameterless constructor.
 */
namespace MELMEREN.Baltie4.IconCode {
    public class ResourceManager {
        public ResourceManager() {

        }
    }
}
