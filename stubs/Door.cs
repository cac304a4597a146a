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
            if (library == null)
                throw new System.ArgumentException("No object named " + objectName);
            FieldInfo field = library.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
                throw new System.MissingFieldException(library.GetType().FullName, fieldName);
            target = field.GetValue(library);
        }

        public void SetProperty(string name, object value)
        {
            PropertyInfo property = target.GetType().GetProperty(name);
            if (property == null)
                throw new System.MissingMemberException(target.GetType().FullName, name);
            property.SetValue(target, value, null);
        }
    }
}
