namespace Utilities
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode]
    public class MessageResource
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal MessageResource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string ActionConfirm
        {
            get
            {
                return ResourceManager.GetString("ActionConfirm", resourceCulture);
            }
        }

        public static string ConfigurationNotSavedMessage
        {
            get
            {
                return ResourceManager.GetString("ConfigurationNotSavedMessage", resourceCulture);
            }
        }

        public static string DelimitedNoColumns
        {
            get
            {
                return ResourceManager.GetString("DelimitedNoColumns", resourceCulture);
            }
        }

        public static string DelimitedNoFileName
        {
            get
            {
                return ResourceManager.GetString("DelimitedNoFileName", resourceCulture);
            }
        }

        public static string DelimitedNoWriteAccess
        {
            get
            {
                return ResourceManager.GetString("DelimitedNoWriteAccess", resourceCulture);
            }
        }

        public static string DelimitedWriteError
        {
            get
            {
                return ResourceManager.GetString("DelimitedWriteError", resourceCulture);
            }
        }

        public static string FailedReadDataBaseError
        {
            get
            {
                return ResourceManager.GetString("FailedReadDataBaseError", resourceCulture);
            }
        }

        public static string IllegalCharacters
        {
            get
            {
                return ResourceManager.GetString("IllegalCharacters", resourceCulture);
            }
        }

        public static string MessageNoAccessInputFilePath
        {
            get
            {
                return ResourceManager.GetString("MessageNoAccessInputFilePath", resourceCulture);
            }
        }

        public static string MissingARRFiles
        {
            get
            {
                return ResourceManager.GetString("MissingARRFiles", resourceCulture);
            }
        }

        public static string ProxyBeBlank
        {
            get
            {
                return ResourceManager.GetString("ProxyBeBlank", resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    ResourceManager manager = new ResourceManager("Utilities.MessageResource", typeof(Utilities.MessageResource).Assembly);
                    resourceMan = manager;
                }
                return resourceMan;
            }
        }

        public static string WFLoading
        {
            get
            {
                return ResourceManager.GetString("WFLoading", resourceCulture);
            }
        }

        public static string WFRunning
        {
            get
            {
                return ResourceManager.GetString("WFRunning", resourceCulture);
            }
        }
    }
}
