using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Peldevio.Guardian.Deployment.Internal;
using Peldevio.Guardian.Deployment.Manifest;
using Peldevio.Guardian.Deployment.Updates;
using Peldevio.Guardian.Deployment.Validation;
using Peldevio.Infrastructure;
using Peldevio.Infrastructure.Mathematics.Hashing;

namespace Peldevio.Guardian.Deployment {
  public sealed class ApplicationDeployment {
    const string DefaultManifestName = "PeldevioGuardian.deployment.manifest";
    static readonly Lazy<ApplicationDeployment> __currentDeployment = new Lazy<ApplicationDeployment>(() => new ApplicationDeployment(GetLocalDeploymentManifest()));
    static readonly ConcurrentDictionary<string, Assembly> __assemblyCache = new ConcurrentDictionary<string, Assembly>();

    DeploymentManifest _manifest;
    readonly ServerCommunicator _communicator;
    int _updateListeners;

    /// <summary>
    /// Retrieves the name of the deployment manifest by reflecting the application assembly. In the absence of an entry assembly, returns
    /// <see cref="DefaultManifestName" />.
    /// </summary>
    public static string DeploymentManifestName {
      get {
        var entryAssembly = Assembly.GetEntryAssembly();
        if (entryAssembly != null) {
          if (entryAssembly.IsDefined(typeof(DeploymentManifestAttribute), false)) {
            return entryAssembly.GetFirstAttribute<DeploymentManifestAttribute>(false).ManifestName;
          }
          var product = entryAssembly.GetAttributes<AssemblyProductAttribute>(false).FirstOrDefault();
          if (product != null) { return product.Product + ".deployment.manifest"; }
        }

        return DefaultManifestName;
      }
    }
    
    /// <summary>
    /// Retrieves the <see cref="DeploymentManifest" /> from the local file-system.
    /// </summary>
    /// <exception cref="DeploymentException">Thrown in the event that the deployment manifest does not exist locally or fails schema validation.</exception>
    public static DeploymentManifest GetLocalDeploymentManifest() { return DeploymentManifest.FromFile(DeploymentManifestName); }

    /// <summary>
    /// Gets a value indicating whether this instance is deployed (meaning the manifest was located).
    /// </summary>
    public static bool IsDeployed { get { return File.Exists(DeploymentManifestName); } }
    
    /// <summary>
    /// Gets the current <see cref="ApplicationDeployment"/> instance.
    /// </summary>
    /// <exception cref="DeploymentException">Thrown in the situation that the application is not currently deployed.</exception>
    public static ApplicationDeployment Current {
      get {
        if (!IsDeployed) { throw new DeploymentException("The application has not been deployed, and as such, the ApplicationDeployment.Current property is unavailable."); }
        return __currentDeployment.Value;
      }
    }

    private ApplicationDeployment(DeploymentManifest manifest) {
      _manifest = manifest;
      _communicator = new ServerCommunicator(manifest.Deployment.DeploymentUri, DeploymentManifestName);
    }

    /// <summary>
    /// Delegate invoked in the event that a new update is detected. Note that this delegate is called on a seperate thread, and thus, should not use any
    /// components requiring a Main thread message-pump.
    /// </summary>
    public event Action<Version> UpdateAvailable {
      add {
        _updateListeners++;
        _communicator.UpdateAvailable += value;
        if (!_communicator.IsPolling) { _communicator.BeginPolling(); }
      }
      remove {
        _communicator.UpdateAvailable -= value;
        if (--_updateListeners <= 0 && _communicator.IsPolling) {
          _communicator.StopPolling();
          _updateListeners = 0;
        }
      }
    }

    /// <summary>
    /// Gets a value indicating whether a new update is available or not. This method will result in an Internet I/O operation.
    /// </summary>
    public bool IsUpdateAvailable { get { return CurrentVersion < LatestVersion; } }

    /// <summary>
    /// Gets the latest server version.
    /// </summary>
    public Version LatestVersion { get { return _communicator.FetchLatestVersion(); } }
    /// <summary>
    /// Gets the version of the locally deployed client.
    /// </summary>
    public Version CurrentVersion { get { return _manifest.Deployment.Version; } }

    /// <summary>
    /// Gets the underlying deployment manifest.
    /// </summary>
    /// <remarks>
    /// This method should be considered a low-level construct, and should be used with the uttermost care.
    /// </remarks>
    [VisibleForTesting] internal DeploymentManifest Manifest { get { return _manifest; } }
    
    /// <summary>
    /// Updates the client to the latest version using the default strategy.
    /// </summary>
    public void Update() { Update(UpdateStrategies.Default); }

    /// <summary>
    /// Updates the client to the latest version using the specified strategy.
    /// </summary>
    /// <param name="strategy">The <see cref="Updates.UpdateStrategy" /> to utilise.</param>
    public void Update(UpdateStrategy strategy) {
      if (!IsUpdateAvailable) { return; }

      using (var transaction = strategy.BeginUpdate()) {
        var newDeployment = _communicator.FetchUpdateManifest();
        strategy.Update(newDeployment, _communicator);
        transaction.Commit();

        // Save the manifest to local disk.
        using (var writer = XmlWriter.Create(DeploymentManifestName, DeploymentManifest.RecommendedWriterSettings)) {
          newDeployment.WriteTo(writer);
        }

        _manifest = newDeployment;
      }
    }

    /// <summary>
    /// Validates the client deployment using the default strategy.
    /// </summary>
    public void Validate() { Validate(ValidationStrategies.Default); }

    /// <summary>
    /// Validates the client deployment using the specified strategy.
    /// </summary>
    public void Validate(ValidationStrategy strategy) { strategy.Validate(_manifest, _communicator); }

    /// <summary>
    /// Performs lazy assembly resolution.
    /// </summary>
    /// <param name="assemblyName">The name of the assembly to resolve.</param>
    public Assembly ResolveAssembly(string assemblyName) {
      if (!__assemblyCache.ContainsKey(assemblyName)) {
        lock (__assemblyCache) {
          if (!__assemblyCache.ContainsKey(assemblyName)) {
            var fileName = assemblyName.Split(',')[0];
            var extension = Path.GetExtension(fileName);
            if (extension != ".dll" && extension != ".exe") { fileName += ".dll"; }

            var rootFolder = _manifest.Deployment.Folders.FirstOrDefault(f => f.RelativePath == @"\");
            if (rootFolder == null) { throw new DeploymentException("There is no root folder deployment, so we cannot resolve assemblies lazily."); }

            var target = rootFolder.Assemblies.FirstOrDefault(x => StringComparer.OrdinalIgnoreCase.Equals(x.AssemblyName, fileName));
            if (target == null) { throw new DeploymentException("The assembly {0} is not mapped in the deployment manifest.".F(fileName)); }

            var targetUri = target.ResolveUri();
            var bytes = _communicator.StreamFile(targetUri).ToArray();
            // Only code whose hash matches the identity in the local manifest is loaded.
            if (target.Identity == null || HashCalculators.Select(target.Identity.HashType).CalculateHash(bytes) != target.Identity.Hash) {
              throw new DeploymentException("The assembly {0} does not match its identity in the deployment manifest.".F(fileName));
            }
            __assemblyCache[assemblyName] = Assembly.Load(bytes);
          }
        }
      }

      return __assemblyCache[assemblyName];
    }
  }
}
