/*
 * Guard helpers that throw AssertException when a condition is false. Every overload ends in one
 * of the two bool Check methods, and the Func overloads call their delegate once, immediately.
 */
using System;
using UnityEngine;


/**
 * Assertが失敗した際に発生する可能性のある例外。
 */
public class AssertException : Exception {

	public AssertException() : base("Assert失敗。") { }

	public AssertException(string message) : base(message) { }
}

/**
 * ゲーム内エラーチェック用クラス。
 */
class Assert {
	public Assert() {
	}


	public static void NonNull(object obj) {
		Check(obj != null);
	}

	public static void Fail() {
		Check(false);
	}

	public static void Null(object obj) {
		Check(obj == null);
	}

	/// <summary>
	/// Passes the caller's message into the exception, where the one-argument form uses the default
	/// text.
	/// </summary>
	public static void Check(bool condition, string message) {
		if (!condition)
			throw new AssertException(message);
	}

	public static void Check(bool condition) {
		if (!condition)
			throw new AssertException();
	}

	public static void Check(Func<bool> condition) {
		Check(condition());
	}

	public static void Check(Func<bool> condition, string message) {
		Check(condition(), message);
	}
}
