/*
 * Answers a POST whose JSON body names a configuration key and optional import details with a
 * JSON-serialized ConfigSummary. ProcessRequest reads and validates the body and loads the
 * CompatEngineGraph from UserState. processQuery first obtains constraints from
 * getSeriesModelConstraints, then builds the summary from the in-session graph when Key is
 * ConfigSelectionToken.ThisConfiguration, or otherwise from XML returned by the integrator. An
 * ApplicationException marks an expected rejection and yields status 204 with no body, while any
 * other exception yields 400 with a generic message.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Web;
using Renlerio.Common.Configurator;
using Renlerio.Common.Utility;
using Renlerio.MPC.Common;
using Renlerio.MPC.Common.ConfigSummarization;
using Renlerio.MPC.Common.Documents;
using Renlerio.MPC.Common.Integration;
using Renlerio.MPC.Common.StateManagement;
using Newtonsoft.Json;

namespace Renlerio.MPC.WebComponents.Configurator.Handlers
{
  public class ConfigQueryHandler : ConfigHandlerBase
  {
    /// <summary>
    /// Shape of the request body, with JSON names fixed by JsonProperty; ImportType decides which
    /// constraints apply and which ID fields are required.
    /// </summary>
    private sealed class ConfigQuery
    {
      [JsonProperty("key")]
      public string Key { get; set; }

      [JsonProperty("importEngineId")]
      public string ImportEngineId { get; set; }

      [JsonProperty("importOptionId")]
      public string ImportOptionId { get; set; }

      [JsonProperty("importType")]
      public ImportType ImportType { get; set; }
    }
    public override void ProcessRequest(HttpContext context)
    {
      var request = context.Request;
      var response = context.Response;

      response.Buffer = true;
      response.Cache.SetCacheability(HttpCacheability.NoCache);
      response.Expires = -1;
      response.ContentType = "text/plain";

      // Non-POST requests are refused with 405 before the body is read.
      if (request.HttpMethod != HttpMethod.Post.Method)
      {
        response.StatusCode = 405;
        response.Write("Method not allowed.");
        return;
      }

      // Get the query from the request
      using (var reader = new StreamReader(request.InputStream))
      {
        var queryJson = reader.ReadToEnd();
        // 400 is set in advance so that every early return and every non-ApplicationException
        // failure keeps it; only a fully successful query replaces it with 200.
        response.StatusCode = 400;

        if (string.IsNullOrWhiteSpace(queryJson))
        {
          response.Write("Query not found.");
          return;
        }
        // Set after the empty-body check, so "Query not found." still goes out as text/plain.
        response.ContentType = "application/json";

        try
        {
          // A body of the JSON literal null deserializes to null and is rejected by validateQuery
          // as 204, while malformed JSON throws a serializer exception and ends as 400.
          var query = JsonConvert.DeserializeObject<ConfigQuery>(queryJson);
          validateQuery(query);

          var graph = UserState.Get(true).CompatEngineGraph;
          // A plain Exception, not an ApplicationException, so a missing graph reports 400 rather
          // than 204.
          if (graph == null)
            throw new Exception("Graph not found.");

          var result = processQuery(query, graph);
          response.Write(JsonConvert.SerializeObject(result));
          response.StatusCode = 200;
        }
        catch (ApplicationException ax)
        {
          // Expected rejections return no body; they are logged only through the diagnostic error
          // channel.
          response.StatusCode = 204;
          Log.WriteDiagExceptionIf(LogLevelEnum.Errors, ax);
        }
        catch (Exception ex)
        {
          response.Write("Query processing failed.  See server logs for details.");
          Log.WriteException(ex);
        }
      }
    }

    private static ConfigSummary processQuery(ConfigQuery query, CompatEngineGraph graph)
    {
      // Constraints are resolved first, so bad import IDs fail before any XML work, even for keys
      // served by the integrator.
      var constraints = getSeriesModelConstraints(query, graph);
      string configurationXml;

      if (query.Key == ConfigSelectionToken.ThisConfiguration)
      {
        // Configure the call to convert to ConfigSummary
        var graphXml = graph.XmlConfiguration;
        var parentsOptionsXml = new Configuration(graph.GetRootCompatEngine()).GetLineItemXml(ConfigurationOptions.None);
        string childEnginePath = null;

        // If this is an import, we need to get more info...
        if (query.ImportType == ImportType.Child)
        {
          // Get the parent import info.
          var importParent = graph.GetCompatEngine(query.ImportEngineId);
          
          // For the Child import type, getSeriesModelConstraints has already thrown for a missing
          // host engine or selection with these same IDs.
          var importOption = importParent.CategoryOptionInfo.GetSelectionByClientId(query.ImportOptionId)
                            as ConfigurableSelection;

          // The child path is passed only when the selection actually has a child configuration;
          // otherwise null is passed on.
          if (importOption != null && importOption.HasChildConfig)
          {
            var childEngine = importOption.ChildEngine;
            childEnginePath = ConfigSummaryUtil.GetCompatEnginePath(graph, childEngine);
          }
          
        }

        return ConfigSummaryUtil.ConvertToConfigSummary(graphXml, parentsOptionsXml, constraints, childEnginePath);
      }

      // Any other key is fetched from the integrator, which is disposed before the XML is
      // converted.
      using (var integratorBase = WebIntegratorProxyFactory.GetIntegrator())
      {
        var integrator = integratorBase as IWebIntegratorConfigPicker;
        // An integrator without IWebIntegratorConfigPicker support produces a 204, not a server
        // error.
        if (integrator == null)
          throw new ApplicationException("The configured integrator does not support this feature.");

        configurationXml = integrator.GetConfigurationXml(query.Key);
      }

      if (string.IsNullOrWhiteSpace(configurationXml))
        throw new ApplicationException("Configuration does not exist on container; " + query.Key);

      // This overload gets no parent options XML and no child engine path.
      return ConfigSummaryUtil.ConvertToConfigSummary(configurationXml, constraints, null);
    }

    /// <summary>
    /// Root returns the graph's own constraints. Child returns the constraints that the host
    /// engine's selection places on its child. ChildInProgress treats ImportEngineId as the child
    /// engine itself and climbs to its parent selection.
    /// </summary>
    private static EffectiveSeriesModelConstraints getSeriesModelConstraints(ConfigQuery query, CompatEngineGraph graph)
    {
      switch (query.ImportType)
      {
        case ImportType.Root:
          {
            // This is not a child import situation, just return the root constraints
            return graph.Constraints;
          }
        case ImportType.Child:
          {
            // This is a child import situation, we need to return the parents child constraints
            if (string.IsNullOrEmpty(query.ImportEngineId) || string.IsNullOrEmpty(query.ImportOptionId))
              throw new ApplicationException("ImportEngineId and ImportOptionId are required to process a ThisConfiguration query for a Child import.");

            // Get the import host's engine and the import option
            var importParent = graph.GetCompatEngine(query.ImportEngineId);

            if (importParent == null)
              throw new ApplicationException("Unable to retrieve import host engine. Id: " + query.ImportEngineId);

            var importOption = importParent.CategoryOptionInfo.GetSelectionByClientId(query.ImportOptionId) as ConfigurableSelection;

            if (importOption == null)
              throw new ApplicationException("Unable to retrieve configurable selection. Option Id: " + query.ImportOptionId);

            // Return the child constraints for this selection
            return graph.CalcChildConfigConstraints(importOption);
          }
        case ImportType.ChildInProgress:
          {
            // We're currently working on a child configuration, we need to return the parent children constraints
            if (string.IsNullOrEmpty(query.ImportEngineId))
              throw new ApplicationException("ImportEngineId is required to process a ThisConfiguration query for a ChildInProgress import.");

            // Get this engine
            var engine = graph.GetCompatEngine(query.ImportEngineId);
            
            if (engine == null)
              throw new ApplicationException("Unable to retrieve import child engine. Id: " + query.ImportEngineId);

            // Get the parent selection
            var parentSelection = engine.Graph.GetParentSelection(engine);

            if (parentSelection == null)
              throw new ApplicationException("Unable to retrieve configurable selection from parent engine.");

            return graph.CalcChildConfigConstraints(parentSelection);
          }
        default:
          // ArgumentOutOfRangeException is not an ApplicationException, so an unknown ImportType
          // ends as 400.
          throw new ArgumentOutOfRangeException(string.Format("Unhandled ImportType {0}.", query.ImportType));
      }
    }

    /// <summary>
    /// Rejects a null query or a blank Key as ApplicationException, which becomes a 204.
    /// </summary>
    private static void validateQuery(ConfigQuery query)
    {
      if (query == null)
        throw new ApplicationException("Query is null.");

      if (string.IsNullOrWhiteSpace(query.Key))
        throw new ApplicationException("Key is invalid.");
    }
  }
}
