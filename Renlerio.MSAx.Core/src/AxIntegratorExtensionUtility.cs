/*
 * Static wrappers that call a custom extension's hooks around loading configuration XML, saving to
 * AX, creating an entity and validating entities and products. Each wrapper first attaches the
 * given dynamic service context to the AxContext if it has none, then calls the same-named hook on
 * dynamicServiceContext.Extension and logs any exception. What a failure means differs by hook:
 * save and create pre-hooks report a cancel, the load post-hook returns the XML unchanged,
 * validation rethrows, the product pre-hook reports no skip, and the remaining hooks only log. A
 * Before hook's cancelSave output is meant to be passed to the matching After hook, which hands
 * the extension its negation as a success flag.
 */
using System;
using Renlerio.Common.Utility;

namespace Renlerio.MSAx.Core
{
    public static class AxIntegratorExtensionUtility
    {
        public static void BeforeLoadConfigXmlAx(IDynamicServiceContext dynamicServiceContext, AxContext axContext)
        {
            // Only an empty context is filled, so one already set by an earlier hook call is kept.
            // Here the check sits outside the try, so a null axContext throws to the caller
            // instead of being logged.
            if (axContext.DynamicServiceContext == null)
            {
                axContext.DynamicServiceContext = dynamicServiceContext;
            }

            try
            {
                // Extension errors are caught and logged so that a failing custom hook does not
                // stop the load.
                dynamicServiceContext.Extension.BeforeLoadConfigXmlAx(axContext);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's BeforeLoadToAx() method.");
                
            }
        }

        public static string AfterLoadConfigXmlAx(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration)
        {
            if (axContext.DynamicServiceContext == null)
            {
                axContext.DynamicServiceContext = dynamicServiceContext;
            }

            try
            {
               return dynamicServiceContext.Extension.AfterLoadConfigXmlAx(axContext,xmlConfiguration);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's BeforeLoadToAx() method.");
                // On failure the XML passes through exactly as it was read, so loading continues
                // as if the hook had not run.
                return xmlConfiguration;
            }
        }

        public static void BeforeSaveToAx(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, out bool cancelSave)
        {
            try
            {
                // In this wrapper the context check sits inside the try, so a null axContext is
                // logged and turned into a cancel rather than thrown.
                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }

                dynamicServiceContext.Extension.BeforeSaveToAx(axContext, xmlConfiguration, dynamicServiceContext.SaveContext, out cancelSave);

            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's BeforeSaveToAx() method.");
                // Any extension error counts as a cancel, so the caller is told not to go ahead
                // with the save.
                cancelSave = true;
            }

        }

        public static void AfterSaveToAx(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, bool cancelSave)
        {
            try
            {
                // Only this wrapper checks for a null context; it returns without calling the
                // extension and without logging.
                if (axContext == null)
                {
                    return;
                }

                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }

                // The extension gets !cancelSave as a success flag: a cancelSave of true from
                // BeforeSaveToAx arrives as false.
                dynamicServiceContext.Extension.AfterSaveToAx(axContext, !cancelSave, xmlConfiguration,
                    dynamicServiceContext.SaveContext);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's AfterSaveToAx() method.");
            }
        }

        public static void BeforeCreateEntity(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, out bool cancelSave)
        {
            try
            {
                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }

                dynamicServiceContext.Extension.BeforeCreateEntity(axContext, xmlConfiguration, out cancelSave);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's BeforeCreateEntity() method.");
                // As with the save pre-hook, an extension error is reported to the caller as a
                // cancel.
                cancelSave = true;
            }
        }

        public static void AfterCreateEntity(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, bool cancelSave)
        {
            try
            {
                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }

                // The extension receives the negated cancel flag, so a cancelled create arrives as
                // an unsuccessful one.
                dynamicServiceContext.Extension.AfterCreateEntity(axContext, !cancelSave, xmlConfiguration);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's AfterCreateEntity() method.");
            }
        }

        public static void ValidateEntity(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, out ValidationResult validationResult)
        {
            try
            {
                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }
                // validationResult is whatever the extension sets; if the hook throws, the caller
                // gets the exception and no result.
                dynamicServiceContext.Extension.ValidateEntity(axContext, xmlConfiguration, out validationResult);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's ValidateEntity() method.");
                throw; //rethrow the exception after we log it in case a caller wants to store the error, etc.
            }
        }

        public static void BeforeValidateProduct(IDynamicServiceContext dynamicServiceContext, AxContext axContext, string xmlConfiguration, string itemId, out bool skip)
        {
            try
            {
                if (axContext.DynamicServiceContext == null)
                {
                    axContext.DynamicServiceContext = dynamicServiceContext;
                }
                dynamicServiceContext.Extension.BeforeValidateProduct(axContext, xmlConfiguration, itemId, out skip);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex, "An unhandled error was thrown in the custom Extension's BeforeValidateProduct() method.");
                // On error the product is not skipped, so validation goes ahead as if the hook had
                // not run.
                skip = false;
            }
        }
    }
}
