/*
 * Provides one shared AmazonS3Client, created lazily on a new GameObject that persists across
 * scene loads. Awake attaches the AWS Unity initializer, routes SDK traffic through
 * UnityWebRequest, and builds the client from Cognito credentials in the APNortheast1 region.
 */
using System.Collections.Concurrent;
using UnityEngine;
using LitJson;
using System;
using UnityEngine.Networking;
using Amazon;
using Amazon.Runtime;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using UnityEngine.SceneManagement;

public class S3Manager : MonoBehaviour {

	private static S3Manager mInstance;
	private AmazonS3Client S3Client;

	public static S3Manager Instance {
		get {
			if (mInstance == null)
			{
				var gameObject = new GameObject();
				gameObject.name = "S3Manager";
				mInstance = gameObject.AddComponent<S3Manager>();
				DontDestroyOnLoad(gameObject);
			}
			Assert.NonNull(mInstance);
			return mInstance;
		}
	}

	private void Awake() {
		Amazon.UnityInitializer.AttachToGameObject(this.gameObject);
		AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;
		var credentials = new CognitoAWSCredentials(
			"YOUR_COGNITO_IDENTITY_POOL_ID",
			RegionEndpoint.APNortheast1);
		// Requests time out after 10 seconds and reads or writes after 30 seconds, and failures
		// are not retried.
		var config = new AmazonS3Config() {
			Timeout = TimeSpan.FromSeconds(10),
			ReadWriteTimeout = TimeSpan.FromSeconds(30),
			MaxErrorRetry = 0,
			RegionEndpoint = RegionEndpoint.GetBySystemName(RegionEndpoint.APNortheast1.SystemName)
		};
		S3Client = new AmazonS3Client(credentials, config);
	}
	
	public AmazonS3Client GetS3Client() {
		return S3Client;
	}
}
