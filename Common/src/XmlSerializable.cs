using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Xml.Serialization;

using System;
using System.Collections.Generic;
namespace Common {
	/// <summary>
	/// Xmlシリアライザブルクラス
	/// </summary>
	public abstract class XmlSerializable {
		/// <summary>
		/// Xmlファイルに出力
		/// </summary>
		/// <param name="FileName">出力するXmlファイル</param>
		/// <returns>成功した場合はtrue、失敗した場合はfalse</returns>
		public bool Serialize(string FileName) {
			bool ret = true;
			FileStream fs = null;

			try {
				// Array-typed properties contribute the runtime type of each element as an extra
				// serializer type, so subclasses stored in an array can be written. Duplicates are
				// added as many times as they occur; a null array or null element adds nothing, as
				// the serializer writes nulls itself.
				System.Reflection.PropertyInfo[ ] info = this.GetType( ).GetProperties( );
				LinkedList<Type> typelist = new LinkedList<Type>();
				foreach (System.Reflection.PropertyInfo prop in info)
				{
					
					if (prop.PropertyType.IsArray)
                    {

						foreach (var value in (prop.GetValue( this, null ) as System.Collections.IEnumerable) ?? new object[0])
						{
							if (value != null)
							{
								typelist.AddLast( value.GetType() );
							}
						}
					}
				}


				Type[] types = new Type[typelist.Count];
				{
					int i=0;
					foreach (var type in typelist)
					{
						types[i++] = type;
					}
				}
				
				
				// The serializer is built from the runtime type, so properties a subclass adds are
				// written too.
				XmlSerializer xs = new XmlSerializer( GetType(), types );
				// FileMode.Create truncates an existing file, so a failure during Serialize leaves
				// the file partly written or empty.
				fs = new FileStream( FileName, FileMode.Create );
				xs.Serialize( fs, this );
			} catch ( Exception e ) {
				System.Diagnostics.Trace.WriteLine( e );
				ret = false;
			} finally {
				// fs is still null if the failure happened before the file was opened; the empty
				// catch absorbs that NullReferenceException.
				try {
					fs.Close( );
				} catch { }
			}
			return ret;
		}

		/// <summary>
		/// Xmlファイルから逆シリアル化し、オブジェクトを得る。
		/// </summary>
		/// <param name="FileName">読み込むXmlファイル</param>
		/// <param name="type">得るオブジェクトの型</param>
		/// <returns>得たオブジェクト（失敗時は引数で与えた型のnewの値）</returns>
		public static XmlSerializable Deserialize( string FileName, Type type ) {
			XmlSerializable val = null;
			FileStream fs = null;
			try {
				XmlSerializer xs = new XmlSerializer( type );
				fs = new FileStream( FileName, FileMode.Open, FileAccess.Read );
				val = (XmlSerializable)xs.Deserialize( fs );
			} catch ( Exception ) {
				// Any failure, including a missing file or malformed XML, yields a freshly
				// constructed instance instead of an exception. If type is not an XmlSerializable,
				// val is null and SetDefaultValue below throws.
				val = Activator.CreateInstance( type ) as XmlSerializable;
			} finally {
				try {
					fs.Close( );
				} catch { }
			}
			// SetDefaultValue runs on both the loaded and the fallback object, so overrides must
			// accept either state.
			val.SetDefaultValue( );
			return val;
		}
		/// <summary>
		/// Xmlファイルから逆シリアル化し、オブジェクトを得る。
		/// </summary>
		/// <param name="FileName">読み込むXmlファイル</param>
		/// <param name="type">得るオブジェクトの型</param>
		/// <param name="val">得たオブジェクトの実体（失敗時は引数で与えた型のnewの値）</param>
		/// <returns>成功した場合はtrue、失敗した場合はfalse</returns>
		public static bool Deserialize( string FileName, Type type, out object val ) {
			bool ret = true;
			val = null;
			FileStream fs = null;
			try {
				XmlSerializer xs = new XmlSerializer( type );
				fs = new FileStream( FileName, FileMode.Open, FileAccess.Read );
				val = xs.Deserialize( fs );
				if ( val is XmlSerializable ) {
					(val as XmlSerializable).SetDefaultValue( );
				}
			} catch ( Exception ) {
				// On failure the caller still receives a new instance, with false returned.
				// SetDefaultValue is not called on this fallback, unlike the other overloads.
				val = Activator.CreateInstance( type );
				ret = false;
			} finally {
				try {
					fs.Close( );
				} catch { }
			}

			return ret;
		}
		/// <summary>
		/// Xmlファイルから逆シリアル化し、オブジェクトを得る。
		/// </summary>
		/// <param name="FileName">読み込むXmlファイル</param>
		/// <param name="type">得るオブジェクトの型</param>
		/// <param name="extraTypes">逆シリアル化に追加で使用できる型</param>
		/// <returns>得たオブジェクト（失敗時は引数で与えた型のnewの値）</returns>
		public static XmlSerializable Deserialize( string FileName, Type type, Type[ ] extraTypes ) {
			XmlSerializable val = null;
			try {
				XmlSerializer xs = new XmlSerializer( type, extraTypes );
				using ( FileStream fs = new FileStream( FileName, FileMode.Open, FileAccess.Read ) ) {
					val = (XmlSerializable)xs.Deserialize( fs );
				}
			} catch ( Exception ) {
				val = Activator.CreateInstance( type ) as XmlSerializable;
			}
			val.SetDefaultValue( );
			return val;
		}

		/// <summary>
		/// デフォルトの値を設定する
		/// </summary>
		protected virtual void SetDefaultValue( ) {
		}
	}

	
}
