#!/usr/bin/python3
# STAND-IN for the mail server that Web.SendEmail sends the log through (port 25, STARTTLS, user
# name and password). A short launcher of Debian's aiosmtpd (package python3-aiosmtpd), which does
# the work: it takes the mail into a maildir. The certificate must be a leaf for "localhost" signed
# by a CA that Mono trusts: smtp_certs.sh makes both.
# Usage: /usr/bin/python3 smtp_server.py CERT KEY USER PASSWORD MAILDIR [PORT]
import ssl
import sys
import time

from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult, LoginPassword

cert, key, user, password, maildir = sys.argv[1:6]
port = int(sys.argv[6]) if len(sys.argv) > 6 else 25

context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.load_cert_chain(cert, key)
# Mono's SmtpClient offers only TLS 1.0.
context.minimum_version = ssl.TLSVersion.TLSv1
context.set_ciphers("DEFAULT:@SECLEVEL=0")


def authenticator(server, session, envelope, mechanism, auth_data):
    return AuthResult(success=isinstance(auth_data, LoginPassword)
                      and auth_data.login.decode() == user
                      and auth_data.password.decode() == password)


controller = Controller(Mailbox(maildir), hostname="127.0.0.1", port=port, tls_context=context,
                        require_starttls=True, authenticator=authenticator)
controller.start()
print("SMTP stand-in listening on 127.0.0.1:%d, mail into %s" % (port, maildir), flush=True)
while True:
    time.sleep(3600)
