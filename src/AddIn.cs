using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AddIn
{
    /// <summary>
    /// The add-in as the platform sees it. IInitDone starts and ends it; ILanguageExtender numbers
    /// the properties and methods of the add-in's own interface, finds them by their names and
    /// reads, writes and calls them through reflection.
    /// </summary>
    public abstract class AddIn : IInitDone, ILanguageExtender
    {
        /// <summary>
        /// The platform's connection object, handed to Init; events reach the platform through it.
        /// </summary>
        protected IAsyncEvent asyncEvent;

        /// <summary>
        /// The name given to the platform by RegisterExtensionAs: the class's ProgId after "AddIn.".
        /// </summary>
        protected string AddInName;

        PropertyInfo[] props;
        MethodInfo[] methods;

        protected AddIn()
        {
            AddInName = ((ProgIdAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ProgIdAttribute))).Value.Substring("AddIn.".Length);
            Type[] own = GetType().GetInterfaces().Where(i => i != typeof(IInitDone) && i != typeof(ILanguageExtender)).ToArray();
            props = own.SelectMany(i => i.GetProperties()).ToArray();
            methods = own.SelectMany(i => i.GetMethods()).Where(m => !m.IsSpecialName).ToArray();
        }

        public void Init(object connection)
        {
            asyncEvent = (IAsyncEvent)connection;
        }

        public void Done()
        {
        }

        public void GetInfo(ref object[] info)
        {
            // The version of the add-in interface that the platform is to use.
            info[0] = 2000;
        }

        public void RegisterExtensionAs(ref string extensionName)
        {
            extensionName = AddInName;
        }

        public void GetNProps(ref int props)
        {
            props = this.props.Length;
        }

        public void FindProp(string propName, ref int propNum)
        {
            propNum = Array.FindIndex(props, p => string.Equals(p.Name, propName, StringComparison.OrdinalIgnoreCase));
        }

        public void GetPropName(int propNum, int propAlias, ref string propName)
        {
            propName = props[propNum].Name;
        }

        public void GetPropVal(int propNum, ref object propVal)
        {
            propVal = props[propNum].GetValue(this, null);
        }

        public void SetPropVal(int propNum, ref object propVal)
        {
            props[propNum].SetValue(this, Convert.ChangeType(propVal, props[propNum].PropertyType, CultureInfo.InvariantCulture), null);
        }

        public void IsPropReadable(int propNum, ref bool propRead)
        {
            propRead = props[propNum].CanRead;
        }

        public void IsPropWritable(int propNum, ref bool propWrite)
        {
            propWrite = props[propNum].CanWrite;
        }

        public void GetNMethods(ref int pMethods)
        {
            pMethods = methods.Length;
        }

        public void FindMethod(string methodName, ref int methodNum)
        {
            methodNum = Array.FindIndex(methods, m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase));
        }

        public void GetMethodName(int methodNum, int methodAlias, ref string methodName)
        {
            methodName = methods[methodNum].Name;
        }

        public void GetNParams(int methodNum, ref int pParams)
        {
            pParams = methods[methodNum].GetParameters().Length;
        }

        public void GetParamDefValue(int methodNum, int paramNum, ref object paramDefValue)
        {
            // No parameter has a default value: the platform's value stays empty.
        }

        public void HasRetVal(int methodNum, ref bool retValue)
        {
            retValue = methods[methodNum].ReturnType != typeof(void);
        }

        public void CallAsProc(int methodNum, ref object[] pParams)
        {
            Invoke(methodNum, pParams);
        }

        public void CallAsFunc(int methodNum, ref object retValue, ref object[] pParams)
        {
            retValue = Invoke(methodNum, pParams);
        }

        /// <summary>
        /// Calls a method with each of the platform's values converted to its parameter's type.
        /// </summary>
        object Invoke(int methodNum, object[] pParams)
        {
            ParameterInfo[] parameters = methods[methodNum].GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < args.Length; i++)
                args[i] = Convert.ChangeType(pParams[i], parameters[i].ParameterType, CultureInfo.InvariantCulture);
            return methods[methodNum].Invoke(this, args);
        }
    }
}
