using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace QuaraVel.Infrastructure.DAL
{
    internal class ServerRequest
    {
        [JsonProperty(PropertyName = "structure_type")]
        public string StructureType { get; set; }

        [JsonProperty(PropertyName = "structure_id")]
        public string StructureId { get; set; }

        [JsonProperty(PropertyName = "parts")]
        public List<string> Parts { get; set; }
    }

    internal class ServerResponse
    {
        [JsonProperty(PropertyName = "predictions")]
        public List<string> Predictions { get; set; }
    }

    public static class RestClient
    {
        /// <summary> Отправляет конкретному структурному подразделению часть Id станков с которыми ведутся работы
        /// и получает ответ в виде полного Id станков ожидающих обработки </summary>
        /// <param name="structureType"> Тип структурного подразделения к которому обращаемся </param>
        /// <param name="structureName"> Id структурного подразделения к которому обращаемся </param>
        /// <param name="ids"> Id обрабатываемых станков </param>
        public static async Task<List<string>> GetPredictionsAsync(string structureType, string structureName, List<string> ids)
        {
            // The structureName argument is sent as the structure_id field.
            var request = new ServerRequest
            {
                StructureType = structureType,
                StructureId = structureName,
                Parts = ids
            };

            var contentString = JsonConvert.SerializeObject(request);

            using (var client = new HttpClient())
            {
                string url = "http://predictions.example:8000/api/";
                HttpContent theContent = new StringContent(contentString, Encoding.UTF8, "application/json");
                try
                {
                    // Any failure, whether a non-success status, a network error or unreadable
                    // JSON, yields an empty list, so callers cannot tell a failure from having no
                    // predictions.
                    var res = await client.PostAsync(url, theContent);
                    if (!res.IsSuccessStatusCode)
                    {
                        return new List<string>();
                    }

                    string contentRes = await res.Content.ReadAsStringAsync();
                    // A response without "predictions" also gives an empty list; a body that
                    // deserializes to null throws and is caught below.
                    return JsonConvert.DeserializeObject<ServerResponse>(contentRes).Predictions ?? new List<string>();
                }
                catch
                {
                    return new List<string>();
                }
            }
        }
    }
}
