/*
 * Returns the caller's member name, source file path or line number, which the compiler fills in
 * through the caller-info attributes whenever the argument is left out.
 */
using System;

namespace SB_Setting_Tool.Models
{
	public class Caller
	{
		// 呼び出し元メンバ
		// memberName
		public static string GetCallerName([System.Runtime.CompilerServices.CallerMemberName] string memberName = "")
		{
			return memberName;
		}

		// ファイルパス
		// filePath
		public static string GetCallerFilePath([System.Runtime.CompilerServices.CallerFilePath] string filePath = "")
		{
			return filePath;
		}

		// 行番号
		// lineNum
		public static Int32 GetCallerLineNum([System.Runtime.CompilerServices.CallerLineNumber] Int32 lineNum = 0)
		{
			return lineNum;
		}
	}
}
