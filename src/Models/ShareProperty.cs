/*
 * Pairs an integer ID with a name; the constructor sets both, and both stay writable.
 */
namespace Zenrozo.EWS.Client.PageModule.Models
{
   public class ShareProperty
    {
        public ShareProperty(int id, string name)
        {
            this.ID = id;
            this.Name = name;
        }
        public int ID { get; set; }//定义id属性
        public string Name { get; set; }  //定义姓名属性
    }
}
