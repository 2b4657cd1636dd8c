namespace Microsoft.JavaScript.NodeApi.Generated;

using Microsoft.JavaScript.NodeApi;
using Microsoft.JavaScript.NodeApi.DotNetHost;
using Microsoft.JavaScript.NodeApi.Interop;
using Microsoft.JavaScript.NodeApi.Runtime;
using System;
using UIAutomation;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.JavaScript.NodeApi.Generator", "0.9.0.0")]
[JSExport(false)]
public static class Module
{
    #region Module setup

    private static JSValueScope _moduleScope = default!;

    public static JSRuntime.napi_value Initialize(JSRuntime.napi_env env, JSRuntime.napi_value exports)
    {
        _moduleScope = new JSValueScope(JSValueScopeType.Module, env, null, null);
        try
        {
            JSRuntimeContext runtimeContext = _moduleScope.RuntimeContext;
            JSValue exportsValue = new(exports, _moduleScope);
            JSModuleBuilder<JSRuntimeContext> moduleBuilder = new();
            exportsValue = moduleBuilder.ExportModule(runtimeContext, (JSObject)exportsValue);
            return (JSRuntime.napi_value)exportsValue;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"Failed to export module: {ex}");
            JSError.ThrowError(ex);
            _moduleScope.Dispose();
            return exports;
        }
    }

    #endregion
}
