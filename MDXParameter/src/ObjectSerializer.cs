namespace ObjectSerializer
{
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;

    public class Serializer
    {
        /// <summary>
        /// Writes the object to the file, replacing what the file held.
        /// </summary>
        public static void SerializeObject(string fileName, object obj)
        {
            using (Stream stream = File.Create(fileName))
            {
                new BinaryFormatter().Serialize(stream, obj);
            }
        }

        /// <summary>
        /// Reads back an object that SerializeObject wrote.
        /// </summary>
        public static object DeSerializeObject(string fileName)
        {
            using (Stream stream = File.OpenRead(fileName))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
