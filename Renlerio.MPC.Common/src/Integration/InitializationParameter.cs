using System;
using System.Collections.Generic;
using System.Linq;
using Renlerio.Core.Utility;


namespace Renlerio.MPC.Common.Integration
{
    // Identifies an initialization argument for a particular integration.
    public class InitializationParameter
    {
        // Constants for instance names.
        // NOTE: These are here to make it easy to refer to them without a Reflection dependency.
        public const string TargetSiteParamName = "TargetSite";
        /// <summary>
        /// These names are matched against ParamName by the static helpers below, so renaming one
        /// breaks the lookup for existing lists.
        /// </summary>
        public const string AuthCredentialsParamName = "AuthCredentials";

        // Field for the parameter name.
        public string ParamName { get; set; }

        // Field for the .NET System.Type of the parameter.
        public Type ParamType { get; set; }

        // Field for the parameter value.
        public object ParamValue { get; set; }

        // Constructor for the InitializationParameter object.
        public InitializationParameter(string paramName, Type paramType)
        {
            ParamName = paramName;
            ParamType = paramType;
        }

        /// <summary>
        /// Returns a list of standard InitializationParameters
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<InitializationParameter> GetStandardInitializationParameters()
        {
            // A new list is built on each call, so callers can set ParamValue without affecting
            // one another.
            List<InitializationParameter> initParams = new List<InitializationParameter>();
            initParams.Add(new InitializationParameter(TargetSiteParamName, typeof(string)));
            initParams.Add(new InitializationParameter(AuthCredentialsParamName, typeof(Renlerio.Core.Network.Security.IAuthCredential)));

            return initParams;
        }


        /// <summary>
        /// Gets these parameters values from the list
        /// </summary>
        public static void GetStandardInitializationParameterValues(IEnumerable<InitializationParameter> initParams, out string targetSite, out Renlerio.Core.Network.Security.IAuthCredential authCredentials)
        {
            // Both outputs stay null when the list lacks a parameter or its value has the wrong
            // type, because the "as" casts give null rather than throwing.
            targetSite = null;
            authCredentials = null;
            // When a name appears more than once, the last match wins.
            foreach (var param in initParams)
            {
                if (StringExt.AreEqual(TargetSiteParamName, param.ParamName))
                {
                    targetSite = param.ParamValue as string;
                }
                else if (StringExt.AreEqual(AuthCredentialsParamName, param.ParamName))
                {
                    authCredentials = param.ParamValue as Renlerio.Core.Network.Security.IAuthCredential;
                }
            }
        }


        /// <summary>
        /// Sets these params values in the list
        /// </summary>
        /// <param name="initParams"></param>
        /// <param name="targetSite"></param>
        /// <param name="integrationRootUrl"></param>
        /// <param name="authCredentials"></param>
        public static void SetStandardInitializationParameterValues(IEnumerable<InitializationParameter> initParams, string targetSite, string integrationRootUrl, Renlerio.Core.Network.Security.IAuthCredential authCredentials)
        {
            // Only parameters already in the list are filled; none are added when a name is
            // missing.
            foreach (var param in initParams)
            {
                if (StringExt.AreEqual(TargetSiteParamName, param.ParamName))
                {
                    // integrationRootUrl is not stored in any parameter.
                    param.ParamValue = targetSite;
                }
                else if (StringExt.AreEqual(AuthCredentialsParamName, param.ParamName))
                {
                    param.ParamValue = authCredentials;
                }
            }
        }
    }
}
