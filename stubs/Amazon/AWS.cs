// Stand-in for the AWS SDK for Unity (Amazon.*: core, Cognito credentials, S3); Amazon S3 itself
// cannot be had here. Objects are read from a local folder: <Amazon.S3.LocalFolder.Root>/<bucket>/<key>.
// Credentials and region are only kept. Answers reach the callback on the main thread a frame later,
// through a dispatcher component, as the SDK's UnityInitializer does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        static readonly Dictionary<string, RegionEndpoint> known = new Dictionary<string, RegionEndpoint>();
        RegionEndpoint(string systemName) { SystemName = systemName; }
        public string SystemName { get; }
        public static readonly RegionEndpoint APNortheast1 = GetBySystemName("ap-northeast-1");
        public static RegionEndpoint GetBySystemName(string systemName)
        {
            lock (known)
            {
                if (!known.TryGetValue(systemName, out RegionEndpoint r)) known[systemName] = r = new RegionEndpoint(systemName);
                return r;
            }
        }
        public override string ToString() => SystemName;
    }

    public static class AWSConfigs
    {
        public enum HttpClientOption { UnityWWW, UnityWebRequest }
        public static HttpClientOption HttpClient { get; set; }
    }

    /// <summary>Puts the SDK's main-thread dispatcher on the given object.</summary>
    public static class UnityInitializer
    {
        public static void AttachToGameObject(GameObject gameObject) => Runtime.MainThreadDispatcher.AttachTo(gameObject);
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials { }

    public class AsyncOptions
    {
        public bool ExecuteCallbackOnMainThread { get; set; } = true;
        public object State { get; set; }
    }

    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message, string errorCode, HttpStatusCode statusCode) : base(message) { ErrorCode = errorCode; StatusCode = statusCode; }
        public string ErrorCode { get; }
        public HttpStatusCode StatusCode { get; }
    }

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request; Response = response; Exception = exception; State = state;
        }
        public TRequest Request { get; }
        public TResponse Response { get; }
        public Exception Exception { get; }
        public object State { get; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    /// <summary>Runs SDK callbacks in its Update: a callback queued while others run waits for the next frame.</summary>
    public sealed class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        static readonly Queue<Action> queue = new Queue<Action>();

        internal static void AttachTo(GameObject go)
        {
            if (instance == null) instance = go.GetComponent<MainThreadDispatcher>() ?? go.AddComponent<MainThreadDispatcher>();
        }

        internal static void Enqueue(Action action)
        {
            if (instance == null)
            {
                var go = new GameObject("AWSMainThreadDispatcher");
                DontDestroyOnLoad(go);
                AttachTo(go);
            }
            lock (queue) queue.Enqueue(action);
        }

        void Update()
        {
            Action[] now;
            lock (queue) { now = queue.ToArray(); queue.Clear(); }
            foreach (Action a in now)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

namespace Amazon.CognitoIdentity
{
    public class CognitoAWSCredentials : Runtime.AWSCredentials
    {
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) { IdentityPoolId = identityPoolId; Region = region; }
        public string IdentityPoolId { get; }
        public RegionEndpoint Region { get; }
    }
}

namespace Amazon.S3
{
    using Amazon.Runtime;
    using Amazon.S3.Model;

    /// <summary>Where the stand-in S3 keeps its buckets: one folder a bucket under Root. Nothing sets it, as the game reads its assets over HTTP; unset, a read fails.</summary>
    public static class LocalFolder
    {
        public static string Root { get; set; }
    }

    public class AmazonS3Config
    {
        public TimeSpan? Timeout { get; set; }
        public TimeSpan? ReadWriteTimeout { get; set; }
        public int MaxErrorRetry { get; set; }
        public RegionEndpoint RegionEndpoint { get; set; }
    }

    public class AmazonS3Exception : AmazonServiceException
    {
        public AmazonS3Exception(string message, string errorCode, HttpStatusCode statusCode) : base(message, errorCode, statusCode) { }
    }

    public class AmazonS3Client : IDisposable
    {
        /// <summary>
        /// In this stub, credentials and config are only stored, so no timeout, retry or region
        /// setting affects a read, unlike the SDK client, which uses them for its requests.
        /// </summary>
        public AmazonS3Client(AWSCredentials credentials, AmazonS3Config config) { Credentials = credentials; Config = config; }
        public AWSCredentials Credentials { get; }
        public AmazonS3Config Config { get; }

        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options = null)
        {
            var request = new GetObjectRequest { BucketName = bucketName, Key = key };
            GetObjectResponse response = null;
            Exception error = null;
            // In this stub the file is read synchronously inside the call and only the callback is
            // deferred, unlike the SDK, which sends the request over the network in the
            // background.
            try { response = Read(request); }
            catch (Exception e) { error = e; }
            var result = new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(request, response, error, options?.State);
            // ExecuteCallbackOnMainThread is ignored in this stub: the callback always goes
            // through the dispatcher, whereas the SDK runs it off the main thread when that option
            // is false.
            MainThreadDispatcher.Enqueue(() => callback?.Invoke(result));
        }

        static GetObjectResponse Read(GetObjectRequest request)
        {
            if (string.IsNullOrEmpty(LocalFolder.Root))
                throw new AmazonS3Exception("No local folder is set for the S3 stand-in (Amazon.S3.LocalFolder.Root).", "ServiceUnavailable", HttpStatusCode.ServiceUnavailable);
            string bucket = Path.Combine(LocalFolder.Root, request.BucketName ?? "");
            if (string.IsNullOrEmpty(request.BucketName) || !Directory.Exists(bucket))
                throw new AmazonS3Exception("The specified bucket does not exist", "NoSuchBucket", HttpStatusCode.NotFound);
            string file = Path.GetFullPath(Path.Combine(bucket, request.Key ?? ""));
            if (!file.StartsWith(Path.GetFullPath(bucket) + Path.DirectorySeparatorChar) || !File.Exists(file))
                throw new AmazonS3Exception("The specified key does not exist.", "NoSuchKey", HttpStatusCode.NotFound);
            return new GetObjectResponse { HttpStatusCode = HttpStatusCode.OK, ResponseStream = new MemoryStream(File.ReadAllBytes(file), false) };
        }

        public void Dispose() { }
    }
}

namespace Amazon.S3.Model
{
    public class GetObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetObjectResponse : IDisposable
    {
        public HttpStatusCode HttpStatusCode { get; set; }
        public Stream ResponseStream { get; set; }
        public void Dispose() => ResponseStream?.Dispose();
    }
}

// Namespaces that src/ names in `using` lines (ADVManager.BackgroundAndCamera/.QuickSaveLoad, SystemMenu_iOSAndroid, DownloadAssrts)
// but calls nothing from; a namespace exists only through a type, so each holds one empty marker.
namespace Amazon.Util { internal static class NamespaceMarker { } }
namespace Amazon.S3.Util { internal static class NamespaceMarker { } }
namespace Amazon.S3.Transfer { internal static class NamespaceMarker { } }
