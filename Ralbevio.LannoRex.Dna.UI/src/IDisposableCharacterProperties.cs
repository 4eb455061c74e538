/*
 * Character properties of a document range that are being updated, ended by Dispose, so that a
 * using block scopes the update (RichEditorPlus.CreateCharacterUpdate).
 */
using System;

using DevExpress.XtraRichEdit.API.Native;

namespace Ralbevio.LannoRex.Dna.UI
{
	/// <summary>
	/// Character properties whose update ends when they are disposed.
	/// </summary>
	internal interface IDisposableCharacterProperties : CharacterProperties, IDisposable
	{
	}
}
