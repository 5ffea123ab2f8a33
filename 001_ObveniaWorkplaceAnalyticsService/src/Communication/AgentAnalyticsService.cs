#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Obvenia.Workplace.AnalyticsService.Communication {
  /// <summary>
  /// Provides remote procedure calls to anything wishing to use Microsoft App Center Analytics.
  /// </summary>
  public static class AgentAnalyticsService
  {
    /// <summary>
    /// The full wire path of each call is built from this name and the method name, e.g.
    /// "/AgentAnalyticsServer.AgentAnalyticsService/Start". Client and server must use the same
    /// string, or calls fail with Unimplemented.
    /// </summary>
    static readonly string __ServiceName = "AgentAnalyticsServer.AgentAnalyticsService";

    /// <summary>
    /// Each marshaller writes a message as protobuf bytes and reads it back with that message's
    /// parser. Both ends must agree on the message type for each method, or the bytes will be
    /// misread.
    /// </summary>
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.StartRequest> __Marshaller_AgentAnalyticsServer_StartRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.StartRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.StartResponse> __Marshaller_AgentAnalyticsServer_StartResponse = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.StartResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.TrackEventRequest> __Marshaller_AgentAnalyticsServer_TrackEventRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.TrackEventRequest.Parser.ParseFrom);
    /// <summary>
    /// This one marshaller is shared by every call that sends or returns Empty: the TrackEvent,
    /// SetCountryCode and SetEnabled responses, and the IsEnabled request.
    /// </summary>
    static readonly grpc::Marshaller<global::Google.Protobuf.WellKnownTypes.Empty> __Marshaller_google_protobuf_Empty = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Google.Protobuf.WellKnownTypes.Empty.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.SetCountryCodeRequest> __Marshaller_AgentAnalyticsServer_SetCountryCodeRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.SetCountryCodeRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.SetEnabledRequest> __Marshaller_AgentAnalyticsServer_SetEnabledRequest = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.SetEnabledRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::AgentAnalyticsServer.IsEnabledResponse> __Marshaller_AgentAnalyticsServer_IsEnabledResponse = grpc::Marshallers.Create(arg => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::AgentAnalyticsServer.IsEnabledResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary means one request and one response. "Start" is the name on the wire, so renaming it
    /// breaks callers that still use the old name.
    /// </summary>
    static readonly grpc::Method<global::AgentAnalyticsServer.StartRequest, global::AgentAnalyticsServer.StartResponse> __Method_Start = new grpc::Method<global::AgentAnalyticsServer.StartRequest, global::AgentAnalyticsServer.StartResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Start",
        __Marshaller_AgentAnalyticsServer_StartRequest,
        __Marshaller_AgentAnalyticsServer_StartResponse);

    /// <summary>
    /// TrackEvent returns Empty, so callers only learn whether the call succeeded, not anything
    /// about the event.
    /// </summary>
    static readonly grpc::Method<global::AgentAnalyticsServer.TrackEventRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_TrackEvent = new grpc::Method<global::AgentAnalyticsServer.TrackEventRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TrackEvent",
        __Marshaller_AgentAnalyticsServer_TrackEventRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// SetCountryCode also returns Empty, so an unusual code is not reported back to the caller
    /// here.
    /// </summary>
    static readonly grpc::Method<global::AgentAnalyticsServer.SetCountryCodeRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_SetCountryCode = new grpc::Method<global::AgentAnalyticsServer.SetCountryCodeRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetCountryCode",
        __Marshaller_AgentAnalyticsServer_SetCountryCodeRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// SetEnabled returns nothing. Callers that need to confirm the change must call IsEnabled
    /// afterwards.
    /// </summary>
    static readonly grpc::Method<global::AgentAnalyticsServer.SetEnabledRequest, global::Google.Protobuf.WellKnownTypes.Empty> __Method_SetEnabled = new grpc::Method<global::AgentAnalyticsServer.SetEnabledRequest, global::Google.Protobuf.WellKnownTypes.Empty>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetEnabled",
        __Marshaller_AgentAnalyticsServer_SetEnabledRequest,
        __Marshaller_google_protobuf_Empty);

    /// <summary>
    /// IsEnabled takes Empty, because the query needs no input.
    /// </summary>
    static readonly grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::AgentAnalyticsServer.IsEnabledResponse> __Method_IsEnabled = new grpc::Method<global::Google.Protobuf.WellKnownTypes.Empty, global::AgentAnalyticsServer.IsEnabledResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IsEnabled",
        __Marshaller_google_protobuf_Empty,
        __Marshaller_AgentAnalyticsServer_IsEnabledResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 takes the first service declared in the descriptor's file. Declaring another
      // service ahead of this one would make this property return the wrong service.
      get { return global::AgentAnalyticsServer.AgentAnalyticsServiceReflection.Descriptor.Services[0]; }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(AgentAnalyticsServiceBase serviceImpl)
    {
      // Each method descriptor is paired with the matching virtual handler, so overrides in a
      // subclass are the ones invoked. A method left out of this list reaches callers as
      // Unimplemented.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Start, serviceImpl.Start)
          .AddMethod(__Method_TrackEvent, serviceImpl.TrackEvent)
          .AddMethod(__Method_SetCountryCode, serviceImpl.SetCountryCode)
          .AddMethod(__Method_SetEnabled, serviceImpl.SetEnabled)
          .AddMethod(__Method_IsEnabled, serviceImpl.IsEnabled).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, AgentAnalyticsServiceBase serviceImpl)
    {
      // This must bind the same five methods as the builder overload above. Keep the two lists in
      // step when adding or removing a call.
      serviceBinder.AddMethod(__Method_Start, serviceImpl.Start);
      serviceBinder.AddMethod(__Method_TrackEvent, serviceImpl.TrackEvent);
      serviceBinder.AddMethod(__Method_SetCountryCode, serviceImpl.SetCountryCode);
      serviceBinder.AddMethod(__Method_SetEnabled, serviceImpl.SetEnabled);
      serviceBinder.AddMethod(__Method_IsEnabled, serviceImpl.IsEnabled);
    }

    /// <summary>Base class for server-side implementations of AgentAnalyticsService</summary>
    public abstract class AgentAnalyticsServiceBase
    {
      /// <summary>
      /// Initializes the analytics platform.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::AgentAnalyticsServer.StartResponse> Start(global::AgentAnalyticsServer.StartRequest request, grpc::ServerCallContext context)
      {
        // The default throws rather than returning a value, so a subclass overrides only the calls
        // it supports. Callers of any other call get StatusCode.Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Tracks a single analytics event
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> TrackEvent(global::AgentAnalyticsServer.TrackEventRequest request, grpc::ServerCallContext context)
      {
        // Without an override, TrackEvent requests fail at the caller with Unimplemented rather
        // than being silently dropped.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Sets the country code in App Center
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> SetCountryCode(global::AgentAnalyticsServer.SetCountryCodeRequest request, grpc::ServerCallContext context)
      {
        // Without an override, SetCountryCode fails with Unimplemented.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Enables/disables AppCenter telemetry.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Google.Protobuf.WellKnownTypes.Empty> SetEnabled(global::AgentAnalyticsServer.SetEnabledRequest request, grpc::ServerCallContext context)
      {
        // Without an override, SetEnabled fails with Unimplemented, and the state stays whatever
        // it was.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Returns whether AppCenter telemetry is currently enabled or not.
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::AgentAnalyticsServer.IsEnabledResponse> IsEnabled(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::ServerCallContext context)
      {
        // Without an override, IsEnabled fails with Unimplemented instead of reporting false.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for AgentAnalyticsService</summary>
    public class AgentAnalyticsServiceClient : grpc::ClientBase<AgentAnalyticsServiceClient>
    {
      /// <summary>Creates a new client for AgentAnalyticsService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public AgentAnalyticsServiceClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for AgentAnalyticsService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public AgentAnalyticsServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected AgentAnalyticsServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected AgentAnalyticsServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Initializes the analytics platform.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::AgentAnalyticsServer.StartResponse Start(global::AgentAnalyticsServer.StartRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // The headers, deadline and token are folded into CallOptions. A null deadline means no
        // time limit, and the default token never cancels.
        return Start(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Initializes the analytics platform.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::AgentAnalyticsServer.StartResponse Start(global::AgentAnalyticsServer.StartRequest request, grpc::CallOptions options)
      {
        // This blocks the calling thread until a response or an error arrives. A non-OK status is
        // raised as RpcException. The null host means the channel's own target is used.
        return CallInvoker.BlockingUnaryCall(__Method_Start, null, options, request);
      }
      /// <summary>
      /// Initializes the analytics platform.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::AgentAnalyticsServer.StartResponse> StartAsync(global::AgentAnalyticsServer.StartRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This returns at once; the call proceeds in the background.
        return StartAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Initializes the analytics platform.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::AgentAnalyticsServer.StartResponse> StartAsync(global::AgentAnalyticsServer.StartRequest request, grpc::CallOptions options)
      {
        // The caller awaits ResponseAsync, or the call object itself, to get the result or the
        // RpcException for a failed status.
        return CallInvoker.AsyncUnaryCall(__Method_Start, null, options, request);
      }
      /// <summary>
      /// Tracks a single analytics event
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty TrackEvent(global::AgentAnalyticsServer.TrackEventRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Same folding of optional arguments as in Start. An expired deadline ends the call with
        // DeadlineExceeded.
        return TrackEvent(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Tracks a single analytics event
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty TrackEvent(global::AgentAnalyticsServer.TrackEventRequest request, grpc::CallOptions options)
      {
        // This blocks until the server has handled the event. Callers on a UI thread may prefer
        // the async form.
        return CallInvoker.BlockingUnaryCall(__Method_TrackEvent, null, options, request);
      }
      /// <summary>
      /// Tracks a single analytics event
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> TrackEventAsync(global::AgentAnalyticsServer.TrackEventRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This delegates to the CallOptions overload, so both entry points behave the same.
        return TrackEventAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Tracks a single analytics event
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> TrackEventAsync(global::AgentAnalyticsServer.TrackEventRequest request, grpc::CallOptions options)
      {
        // The Empty result carries no data; awaiting it only tells whether the server accepted the
        // call.
        return CallInvoker.AsyncUnaryCall(__Method_TrackEvent, null, options, request);
      }
      /// <summary>
      /// Sets the country code in App Center
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty SetCountryCode(global::AgentAnalyticsServer.SetCountryCodeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // A cancelled token ends the call with StatusCode.Cancelled.
        return SetCountryCode(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the country code in App Center
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty SetCountryCode(global::AgentAnalyticsServer.SetCountryCodeRequest request, grpc::CallOptions options)
      {
        // The code is sent as given; the client does not check its format.
        return CallInvoker.BlockingUnaryCall(__Method_SetCountryCode, null, options, request);
      }
      /// <summary>
      /// Sets the country code in App Center
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> SetCountryCodeAsync(global::AgentAnalyticsServer.SetCountryCodeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This delegates, so only the CallOptions overload needs overriding in a test double.
        return SetCountryCodeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the country code in App Center
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> SetCountryCodeAsync(global::AgentAnalyticsServer.SetCountryCodeRequest request, grpc::CallOptions options)
      {
        // This returns immediately; errors appear only when the result is awaited.
        return CallInvoker.AsyncUnaryCall(__Method_SetCountryCode, null, options, request);
      }
      /// <summary>
      /// Enables/disables AppCenter telemetry.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty SetEnabled(global::AgentAnalyticsServer.SetEnabledRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Options are combined the same way as in the other calls.
        return SetEnabled(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Enables/disables AppCenter telemetry.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Google.Protobuf.WellKnownTypes.Empty SetEnabled(global::AgentAnalyticsServer.SetEnabledRequest request, grpc::CallOptions options)
      {
        // This returns only after the server has finished the change, so a following IsEnabled
        // sees the new state.
        return CallInvoker.BlockingUnaryCall(__Method_SetEnabled, null, options, request);
      }
      /// <summary>
      /// Enables/disables AppCenter telemetry.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> SetEnabledAsync(global::AgentAnalyticsServer.SetEnabledRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This delegates to the CallOptions overload below.
        return SetEnabledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Enables/disables AppCenter telemetry.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Google.Protobuf.WellKnownTypes.Empty> SetEnabledAsync(global::AgentAnalyticsServer.SetEnabledRequest request, grpc::CallOptions options)
      {
        // Awaiting the result is what guarantees the change has been applied before the caller
        // continues.
        return CallInvoker.AsyncUnaryCall(__Method_SetEnabled, null, options, request);
      }
      /// <summary>
      /// Returns whether AppCenter telemetry is currently enabled or not.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::AgentAnalyticsServer.IsEnabledResponse IsEnabled(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Request is always Empty; pass new Empty().
        return IsEnabled(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns whether AppCenter telemetry is currently enabled or not.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::AgentAnalyticsServer.IsEnabledResponse IsEnabled(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // This blocks until the server reports the current state.
        return CallInvoker.BlockingUnaryCall(__Method_IsEnabled, null, options, request);
      }
      /// <summary>
      /// Returns whether AppCenter telemetry is currently enabled or not.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::AgentAnalyticsServer.IsEnabledResponse> IsEnabledAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This delegates to the CallOptions overload below.
        return IsEnabledAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Returns whether AppCenter telemetry is currently enabled or not.
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::AgentAnalyticsServer.IsEnabledResponse> IsEnabledAsync(global::Google.Protobuf.WellKnownTypes.Empty request, grpc::CallOptions options)
      {
        // Read Enabled from the awaited response.
        return CallInvoker.AsyncUnaryCall(__Method_IsEnabled, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override AgentAnalyticsServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it makes a reconfigured copy, such as one for another host,
        // so the copy keeps this client type.
        return new AgentAnalyticsServiceClient(configuration);
      }
    }

  }
}
#endregion
