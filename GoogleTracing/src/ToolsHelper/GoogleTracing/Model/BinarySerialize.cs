using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ToolsHelper.GoogleTracing.Model {
    public class BinarySerialize<T> {

        #region 变量

        private string _strFilePath = string.Empty;

        #endregion

        #region public方法

        /// <summary>
        /// 序列化到文件(文件已存在时不覆盖)
        /// </summary>
        public void Serialize( T obj,string strFilePath ) {

            _strFilePath = strFilePath;

            FileInfo fileInfo = new FileInfo( _strFilePath );
            if ( !fileInfo.Exists ) {
                using ( FileStream fileStream = new FileStream( _strFilePath,FileMode.Create ) ) {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize( fileStream,obj );
                }
            }

        }
        /// <summary>
        /// 从文件反序列化
        /// </summary>
        public T DeSerialize( string filePath ) {

            FileInfo fileInfo = new FileInfo( filePath );
            T result;
            using ( FileStream fileStream = new FileStream( filePath,FileMode.Open ) ) {
                BinaryFormatter binaryFormatter = new BinaryFormatter( ) { Binder = new OnlyTBinder( ) };
                try {
                    result = (T)binaryFormatter.Deserialize( fileStream ); ;
                } catch ( Exception ex ) {
                    throw ex;
                }
            }

            return result;

        }
        #endregion

        /// <summary>
        /// 只允许还原 T, 文件被改成其它类型时抛出
        /// </summary>
        private sealed class OnlyTBinder : SerializationBinder {
            public override Type BindToType( string assemblyName,string typeName ) {
                if ( typeName == typeof( T ).FullName ) {
                    return typeof( T );
                }
                throw new SerializationException( "Unexpected type: " + typeName );
            }
        }
    }
}
