/*
 * Base class for requests that send a list of module names. GetModularRequestArgs joins the names
 * with commas: "a", "b", "c" gives "a,b,c", and no names give an empty string.
 */
using Sytazo.Net.Http;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Sytazo.IxvaVex.Foundation.Web.PcModuleCheck
{
    public abstract class ModularRequest : JsonRequest
    {
        /// <summary>
        /// 生成模块请求参数
        /// </summary>
        /// <param name="modules"></param>
        /// <returns></returns>
        protected string GetModularRequestArgs(params string[] modules)
        {
            var builder = new StringBuilder();
            var isFirst = true;
            foreach (var module in modules)
            {
                if (isFirst)
                    isFirst = false;
                else
                    builder.Append(',');

                builder.Append(module);
            }

            return builder.ToString();
        }
    }
}
