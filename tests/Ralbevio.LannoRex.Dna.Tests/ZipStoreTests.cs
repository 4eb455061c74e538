/*
 * The zip store that project files are written through: named data goes in through a transaction
 * and comes back after the zip is mounted again, and the transaction's rules hold. The store is
 * internal to the core library, so it is reached by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Ralbevio.LannoRex.Dna.Tests
{
	public class ZipStoreTests
	{
		static readonly Type StoreType = typeof(Project).Assembly.GetType("Ralbevio.LannoRex.Dna.ZipPersist.ZipStore", true);

		[Fact]
		public void DataComesBackAfterTheZipIsMountedAgain()
		{
			byte[] body = Enumerable.Range(0, 200000).Select(i => (byte)(i * i % 251)).ToArray();
			byte[] zip = Write(transaction =>
			{
				Call(transaction, "AddData", "Body", body);
				Call(transaction, "AddData", "Name", "Projekt \u00e9");
			});

			object store = Call(StoreType, "Mount", new MemoryStream(zip));
			Assert.Equal(body, (byte[])Call(store, "GetByteData", "Body"));
			Assert.Equal("Projekt \u00e9", Call(store, "GetStringData", "Name"));
			Assert.Null(Call(store, "GetStream", "Missing"));
		}

		[Fact]
		public void TransactionKeepsTheLastWriteDropsReplacedEntriesAndEndsOnce()
		{
			var stream = new MemoryStream();
			object store = Call(StoreType, "Create", stream);
			object first = Call(store, "CreateTransaction");
			Call(first, "AddData", "A", "one");
			Call(first, "AddData", "B", "kept");
			Call(first, "Commit");
			Assert.Throws<InvalidOperationException>(() => Call(first, "AddData", "A", "late"));

			object second = Call(store, "CreateTransaction");
			Call(second, "AddData", "A", "two");
			Call(second, "RemoveData", "B");
			Call(second, "AddData", "B", "three");
			Call(second, "RemoveData", "B");
			Call(second, "Commit");

			object dropped = Call(store, "CreateTransaction");
			Call(dropped, "AddData", "A", "rolled back");
			Call(dropped, "Rollback");

			Assert.Equal("two", Call(store, "GetStringData", "A"));
			Assert.Null(Call(store, "GetStringData", "B"));
			using (var zip = new ZipFile(new MemoryStream(stream.ToArray())))
				Assert.Equal(2, zip.Count);
		}

		static byte[] Write(Action<object> fill)
		{
			var stream = new MemoryStream();
			object store = Call(StoreType, "Create", stream);
			object transaction = Call(store, "CreateTransaction");
			fill(transaction);
			Call(transaction, "Commit");
			Call(store, "Close");
			return stream.ToArray();
		}

		/// <summary>
		/// Calls a public or internal method, static when target is a type, and rethrows what
		/// the method threw.
		/// </summary>
		static object Call(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			MethodInfo method = type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static,
				null, args.Select(a => a.GetType()).ToArray(), null);
			try
			{
				return method.Invoke(target is Type ? null : target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}
