/*
 * Two exception types, each with the usual three constructors: no arguments, a message, or a
 * message plus the causing exception.
 */
using System;

internal class ActionSenzaRequire : Exception {
	public ActionSenzaRequire() {
	}

	public ActionSenzaRequire(string s) : base(s) {
	}

	/// <summary>
	/// The causing exception is kept as InnerException, so its stack trace stays reachable from
	/// this one.
	/// </summary>
	public ActionSenzaRequire(string s, Exception ex) : base(s, ex) {
	}
}

internal class ActionPerformError : Exception {
	public ActionPerformError() {
	}

	public ActionPerformError(string s) : base(s) {
	}

	public ActionPerformError(string s, Exception ex) : base(s, ex) {
	}
}
