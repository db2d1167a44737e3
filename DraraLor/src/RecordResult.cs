/*
 * Data contract for a recording answer: a result code, the file's name and path, its title and
 * LastPos, each bound by its property name when a DataContract serializer reads it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using NorroDex;

namespace DraraLor
{
    [DataContract]
    public class RecordResult
    {
        [DataMember]
        public int Result { get; set; }

        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public int LastPos {get; set; }
    }
}
