/*
 * Mail record built from network data by the static bytesRead.
 */
using UnityEngine;
using TorleVan.Net;

public class Mail
{
    public int uid;//邮件ID
    public string title;//邮件标题
    public string sender;//发件人
    public int leftTime;//剩余时间
    public string contents;//邮件内容
    public int coinCount;//邮件附带优币
    public bool isRead;

    public Mail()
    {
        

    }

    /// <summary>
    /// The wire order is fixed: uid, read flag, sender, title, contents, time left, coins. Contents
    /// is the only string read with readUTF(true).
    /// </summary>
    public static Mail bytesRead(ByteBuffer data)
    {
        Mail mail = new Mail();
        mail.uid = data.readInt();
        mail.isRead = data.readBool();
        mail.sender = data.readUTF(false);
        mail.title = data.readUTF(false);
        mail.contents = data.readUTF(true);
        mail.leftTime = data.readInt();
        mail.coinCount = data.readInt();

        return mail;
    }


}
