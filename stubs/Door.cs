// Stand-in for the Door library (Door.dll): reaches a field of another library object and sets a
// property on it by reflection.
using System.Collections;
using System.Reflection;

namespace Door
{
    public class Object
    {
        private object target;

        public Object(bool b)
        {
        }

        // Takes the field fieldName of the object registered in htControls as "_" + objectName.
        public void FromLibrary(string objectName, string fieldName, Hashtable htControls)
        {
            object library = htControls["_" + objectName.ToLowerInvariant()];
            target = library.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(library);
        }

        public void SetProperty(string name, object value)
        {
            target.GetType().GetProperty(name).SetValue(target, value, null);
        }
    }
}
