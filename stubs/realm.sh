# Stand-in for the Windows login: a throwaway MIT Kerberos realm. Source it: it starts a KDC on a loopback port,
# makes principals for this user and for MSSQLSvc/localhost, gets a ticket and exports KRB5_CONFIG and KRB5CCNAME.
realm=$(mktemp -d)
export KRB5_CONFIG=$realm/krb5.conf KRB5_KDC_PROFILE=$realm/kdc.conf KRB5CCNAME=FILE:$realm/cache
cat > "$KRB5_CONFIG" <<END
[libdefaults]
 default_realm = GEOHASHER.TEST
 dns_lookup_kdc = false
 rdns = false
 dns_canonicalize_hostname = false
[realms]
 GEOHASHER.TEST = {
  kdc = localhost:${KDC_PORT:-8818}
 }
[domain_realm]
 localhost = GEOHASHER.TEST
END
cat > "$KRB5_KDC_PROFILE" <<END
[kdcdefaults]
 kdc_ports = ${KDC_PORT:-8818}
 kdc_tcp_ports = ${KDC_PORT:-8818}
[realms]
 GEOHASHER.TEST = {
  database_name = $realm/principal
  key_stash_file = $realm/stash
 }
END
kdb5_util create -s -P "$realm" >/dev/null 2>&1
kadmin.local -q "addprinc -pw $realm $(id -un)" >/dev/null 2>&1
kadmin.local -q "addprinc -randkey MSSQLSvc/localhost" >/dev/null 2>&1
krb5kdc -P "$realm/kdc.pid"
echo "$realm" | kinit "$(id -un)" >/dev/null 2>&1
