/*
 * Command-line example that splits its arguments into a server address, form fields and file
 * paths, points the library at that address, then runs the four request kinds one after another
 * and prints each response. Every request is awaited before the next one starts, and all of them
 * reuse the same parsed fields and paths.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NetServer;

namespace Example
{
	/// <summary>
	/// 示例：参数依次为服务器地址、name=value 字段、文件路径
	/// </summary>
	internal static class Program
	{
		private static async Task Main(string[] args)
		{
			Dictionary<string, string> dicField = new Dictionary<string, string>();
			List<string> lstFile = new List<string>();
			for (int i = 1; i < args.Length; i++)
			{
				int nIndex = args[i].IndexOf('=');
				// nIndex > 0 requires a non-empty name, so an argument like "=x" or one with no
				// '=' counts as a file path; a repeated name keeps its last value, e.g. "a=1 a=2"
				// gives a=2.
				if (nIndex > 0)
				{
					dicField[args[i].Substring(0, nIndex)] = args[i].Substring(nIndex + 1);
				}
				else
				{
					lstFile.Add(args[i]);
				}
			}

			// args[0] is read unconditionally, so at least one argument is required or this throws
			// IndexOutOfRangeException.
			ServerBusiness.SetServer(args[0]);

			Print("Test", await ServerBusiness.Test());
			Print("Type1", await ServerBusiness.Type1(dicField));

			// SingleFile 从参数集合中取走文件路径，所以传入副本
			Dictionary<string, string> dicSingle = new Dictionary<string, string>(dicField);
			if (lstFile.Count > 0)
			{
				// Only the first path is sent, under the same key "file" that is passed as the
				// upload name below; this replaces any "file" field given on the command line.
				dicSingle["file"] = lstFile[0];
			}
			Print("SingleFile", await ServerBusiness.SingleFile("file", dicSingle));

			Dictionary<string, string> dicFile = new Dictionary<string, string>();
			for (int i = 0; i < lstFile.Count; i++)
			{
				// Keys are numbered from 1, so the paths a and b become file1=a and file2=b.
				dicFile["file" + (i + 1)] = lstFile[i];
			}
			Print("MultipleFiles", await ServerBusiness.MultipleFiles(dicField, dicFile));
		}

		/// <summary>
		/// 打印一个请求的响应
		/// </summary>
		private static void Print(string strName, ServerResponse response)
		{
			Console.WriteLine("== " + strName);
			Console.WriteLine("IsSuccessed: " + response.IsSuccessed);
			Console.WriteLine("Error: " + response.Error);
			Console.WriteLine("RequestURL: " + response.RequestURL);
			Console.WriteLine("Content: " + response.Content);
		}
	}
}
