namespace dorvoLin.Utils
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Reflection;    
    using dorvoLin.Bots;

    [ComVisible(true)]
    public class Asm {
        Assembly mBotAssembly;
        string mInstanceName;
        
        FieldInfo[] mFieldsInfo;
        Field[] mField;        
        
        // Load the C# bot
        public void Load(string FileName)
        {
            mBotAssembly = Assembly.LoadFrom(FileName);                      
        }

        // Return the C# bot class name
        public string GetInstanceName() {           
            // Reset first so a reload that finds no unique bot does not keep the previous name.
            mInstanceName = "";

            // Only a single Bot subclass yields a name; zero or several leave the name empty,
            // which later GetType lookups cannot resolve.
            Type[] types = mBotAssembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Bot))).ToArray();
            if (types.Length == 1)
                mInstanceName = types[0].FullName;            

            return mInstanceName;
        }
        
        // Return the bot methods names
        public string GetMethodsNames()
        {
            // Needs GetInstanceName to have run after Load, since it reads the cached name.
            Type t = mBotAssembly.GetType(mInstanceName);
            MethodInfo[] methods = t.GetMethods();
            string methodsnames = "";

            foreach (MethodInfo m in methods.Where(m => m.Name.StartsWith("On")))           
                 methodsnames += m.Name + Environment.NewLine;           

             // Trims the trailing newline added after the last handler, so "OnStart\r\nOnTick\r\n"
             // becomes "OnStart\r\nOnTick".
             if (methodsnames != "")
                 methodsnames = methodsnames.Remove(methodsnames.Length - Environment.NewLine.Length, Environment.NewLine.Length);

             return methodsnames;
        }

        // Get the bot fields info
        public void GetFieldsInfo()
        {
            Type t = mBotAssembly.GetType(mInstanceName);
            // A fresh instance is created so field initialisers supply the defaults; the bot type
            // needs a public parameterless constructor.
            object o = Activator.CreateInstance(t);
            mFieldsInfo = t.GetFields();
            // Field is a struct, so each slot starts with null name, zero bounds and null value
            // until filled.
            mField = new Field[mFieldsInfo.Length];

            for (int i = 0; i < mFieldsInfo.Length; i++)
            {
                try
                {
                    var att = mFieldsInfo[i].GetCustomAttributes(typeof(ParameterAttribute), false);
                    // Only Parameter attributes are read, so another attribute on the field leaves
                    // its value intact.
                    if (att.Count() > 0)
                    {
                        mField[i].FullName = (att[0] as ParameterAttribute).FullName;
                        mField[i].MaxValue = (att[0] as ParameterAttribute).MaxValue;
                        mField[i].MinValue = (att[0] as ParameterAttribute).MinValue;
                    }
                    mField[i].Value = mFieldsInfo[i].GetValue(o);                    
                }
                catch
                {
                    // A failure here leaves Value null but keeps any name or bounds already set.
                    mField[i].Value = null;                                   
                }
            }                       
        }

        // Return the field name
        public string GetFieldName(int i)
        {
            // Indexes follow the GetFields order, so callers must call GetFieldsInfo first and
            // keep i below GetFieldsCount.
            return mFieldsInfo[i].Name;
        }

        // Return the field full name
        public string GetFieldFullName(int i)
        {            
            return mField[i].FullName;
        }

        // Return the field type
        public string GetFieldType(int i)
        {            
            return mFieldsInfo[i].FieldType.Name;
        }
        
        // Return the field value
        public object GetFieldValue(int i)
        {
            return mField[i].Value;
        }

        // Return the field min. value
        public double GetFieldMinValue(int i)
        {
            return mField[i].MinValue;
        }

        // Return the field max. value
        public double GetFieldMaxValue(int i)
        {
            return mField[i].MaxValue;
        }
        
        // Return the bot number of fields
        public int GetFieldsCount()
        {
            return mFieldsInfo.Length;
        }

        // Return if the field is an enum
        public bool IsEnumField(int i)
        {            
            return mFieldsInfo[i].FieldType.IsEnum;
        }

        // Return the enum count
        public int GetEnumCount(int i)    
        {

            return Enum.GetNames(mFieldsInfo[i].FieldType).Length;
        }

        // Return the enum name
        public string GetEnumName(int i, int j)
        {
            return Enum.GetNames(mFieldsInfo[i].FieldType)[j];
        }

        // Return the enum value
        public int GetEnumValue(int i, int j)
        {
            // Cast to int assumes an int-based enum; j follows the sorted value order, which may
            // differ from the name order for the same j.
            return (Enum.GetValues(mFieldsInfo[i].FieldType).Cast<int>().ToArray())[j];          
        }
    }    

    // Field structure
    public struct Field {
        public object Value;
        public double MinValue;
        public double MaxValue;
        public string FullName;
    }
}
