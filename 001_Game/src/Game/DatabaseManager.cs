/*
 * Owns one SQLite connection exposed as Database. init connects to dbFileName under
 * persistentDataPath unless already connected, and ConnectToMemory opens an in-memory database.
 */
using System.IO;
using BelvoTro.Utilities;
using Mono.Data.Sqlite;
using UnityEngine;

namespace Game{
	public class DatabaseManager : BJSYGameCore.Manager {
		/// <summary>
		/// 提供SQL操作
		/// </summary>
		public SqlDatabase Database => db;

		[SerializeField]
		string dbFileName = "data.db";

		SQLiteDB db = new SQLiteDB();
		public void init() {
			if (!db.IsConnected) {
				db.Connect(Path.Combine(Application.persistentDataPath, dbFileName));
			}
		}
		public void ConnectToMemory() {
			db.Connect(":memory:");
		}
	}
}
