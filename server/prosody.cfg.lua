-- The local XMPP server the library talks to: Prosody, started by server/start.sh,
-- listening on 127.0.0.1 only. Data, certificates and logs live under /tmp/agsxmpp-prosody.
run_as_root = true
pidfile = "/tmp/agsxmpp-prosody/prosody.pid"
data_path = "/tmp/agsxmpp-prosody/data"
log = { info = "/tmp/agsxmpp-prosody/prosody.log" }

interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
c2s_direct_tls_ports = { 5223 }
proxy65_ports = { 5000 }

-- The LAN path logs in over plain TCP with SASL PLAIN.
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
allow_registration = true
min_seconds_between_registrations = 0
authentication = "internal_hashed"

modules_enabled = { "roster"; "saslauth"; "tls"; "disco"; "register"; "vcard_legacy"; "private"; "ping"; "posix" }
modules_disabled = { "s2s" }

certificates = "/tmp/agsxmpp-prosody/certs"
ssl = {
    certificate = "/tmp/agsxmpp-prosody/certs/localhost.crt";
    key = "/tmp/agsxmpp-prosody/certs/localhost.key";
}

VirtualHost "localhost"

Component "conference.localhost" "muc"

Component "proxy.localhost" "proxy65"
    proxy65_address = "127.0.0.1"
