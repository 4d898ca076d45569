/*
 * Saves each received SMTP message as a text file in the given folder, HTML body first, then
 * answers Ok.
 */
using System.Buffers;
using MimeKit;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;

// Keeps each received message as <time>-<id>.txt: To and Subject lines, a blank line, the decoded body.
public class FolderMessageStore : MessageStore
{
    private readonly string _folder;

    public FolderMessageStore(string folder)
    {
        _folder = folder;
    }

    public override async Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
    {
        using var stream = new MemoryStream(buffer.ToArray());
        var message = await MimeMessage.LoadAsync(stream, cancellationToken);
        var text = $"To: {message.To}\nSubject: {message.Subject}\n\n{message.HtmlBody ?? message.TextBody}";
        var name = $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.txt";
        await File.WriteAllTextAsync(Path.Combine(_folder, name), text, cancellationToken);
        return SmtpResponse.Ok;
    }
}
